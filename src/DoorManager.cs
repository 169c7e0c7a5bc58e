using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitForSecondsAndPause : CustomYieldInstruction //Class to Yield inside a Coroutine based on unscaled Time, to take pause into consideration
{
    float _timeElapsed; //Time elapsed in the coroutine
    float _timeWanted;  //Time wanted
    public WaitForSecondsAndPause(float t) //Constructor
    {
        _timeWanted = t;
    }

    public override bool keepWaiting //Loop if the game is on pause or if the time elapsed is too short
    {
        get
        {
            _timeElapsed += Variables.gameIsPaused ? 0 : Time.deltaTime; //Only increment if not on pause
            return _timeElapsed < _timeWanted || Variables.gameIsPaused;     
        }
    }
}

public class DoorManager : MonoBehaviour
{  
    [SerializeField] private GameObject _doorModel; //Reference to the door prefab
    [SerializeField] private GameObject _doorModelInvisible;    //Reference to the invisible door prefab
    [SerializeField] private GameObject _spawner;   //Reference to the door Spawner Prefab
    [SerializeField] private GameObject _lineManager;   //Reference to the LineRendererManager
    private Coroutine _spawning;    //Actual coroutine spawning
    private GameObject _lastDoor;   //Last door reference

    void Awake()
    {
        
    }

    void Start()
    {

    }

    void Update()
    {
    }

    public void StartGame() //func to startGame
    {
        Variables.gameIsPaused = false; //Not on pause
        if(_spawning == null)
        {
            _spawning = StartCoroutine(SpawnDoors());   //Spawn at least one coroutine
        }
    }

    public void PauseGame()
    {
        Variables.gameIsPaused = true;  //On pause
    }

    IEnumerator SpawnDoors()    //Door Spawning coroutine (4 doors to spawn)
    {
        GameObject newRope = null;
        while (true)    //loop permetting infinite generation
        {
            float minimumHolding = (1 / Mathf.Clamp(Variables.speedPlane / .3f, 0, 1)) * Variables.doorMaxPosition * 1.1f; //Minimum translation distance to render the line rendering good
            _lastDoor = Instantiate(_doorModel, _spawner.transform);    //Instantiatiate a door
            _lastDoor.GetComponent<Door>().lane = Variables.Lane.CENTER;    //Center door first (no need to create a Line Renderer)
            float realRestTime = Mathf.Ceil(Mathf.Max(0, Variables.restTime - minimumHolding)); //Time to wait to be at least the minimum distance
            if (realRestTime >= 1)  //If real rest time is over one or a serious time to wait
            {
                newRope = _lineManager.GetComponent<LineRendererManager>().CreateRope(_lastDoor);   //Create Rope
            }
            yield return new WaitForSecondsAndPause(realRestTime);  //Wait

            if (realRestTime >= 1)
            {
                _lastDoor = Instantiate(_doorModel, _spawner.transform);
                _lastDoor.GetComponent<Door>().lane = Variables.Lane.CENTER;    //Second Center lane door to give the minimum distance
                newRope.GetComponent<LineRendererCorde>().doorEnd = _lastDoor;  //Update the line rendererMidpoint
            }

            yield return new WaitForSecondsAndPause(minimumHolding + Variables.marginTime); //Wait the marginhold + the minimum holding

            Variables.Lane randomLane = (Variables.Lane)UnityEngine.Random.Range(0, 2); //Choose random between left and right

            _lastDoor = Instantiate(_doorModel, _spawner.transform);
            _lastDoor.GetComponent<Door>().lane = randomLane; //Instantiate first Chosen door
            float realHoldingTime = Mathf.Ceil(Mathf.Max(0, Variables.holdingTime - minimumHolding));

            if (realHoldingTime >= 1)   //If real rest time is over one or a serious time to wait
            {
                _lastDoor.GetComponent<Door>()._isTheLastDoor = true;   //Is the last one
                newRope = _lineManager.GetComponent<LineRendererManager>().CreateRope(_lastDoor);   //Create Line Renderer
            }
            yield return new WaitForSecondsAndPause(realHoldingTime);   //Wait

            if (realHoldingTime >= 1)
            {
                _lastDoor = Instantiate(_doorModel, _spawner.transform);
                _lastDoor.GetComponent<Door>().lane = randomLane;   //Last door at the same place
                newRope.GetComponent<LineRendererCorde>().doorEnd = _lastDoor;  //Update the line rendererMidpoint
            }
            yield return new WaitForSecondsAndPause(minimumHolding + Variables.marginTime); //Wait the marginhold + the minimum holding
        }
    }
}
