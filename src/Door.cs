using UnityEngine;

public class Door : MonoBehaviour
{
    private Variables.Lane _position = Variables.Lane.CENTER; //The Lane, can be left, right or center
    private bool _notMissed = false;  //Not missed bool
    private DoorSpawner dSpawner;   //Door Spawner script
    [SerializeField] private bool _isInvisible; //Boolean if the door is an invisible one or a real One
    public bool _isTheLastDoor = false; //Bool if it's the last door of the serie
    public bool flagHasEntered = false; //Bool if is has entered so we can attribute the Anchors sound
    public Variables.Lane lane    //Can be Left, Center and Right
    {
        get { return _position; }
        set { _position = value; }
    }

    // Start is called before the first frame update
    void Start()
    {
        dSpawner = GetComponentInParent<DoorSpawner>(); //Get Door Spawner
        RefreshPosition();
    }
    
    void FixedUpdate()
    {
        RefreshPosition();  //Refresh position
    }

    void RefreshPosition()
    {
        float offsetLateral = 0;

        float lastDoorFactor = (Variables.lastDoorAmplitude + Variables.maxBackAngle) / Variables.maxBackAngle;
        float offsetLateralMax = Mathf.Max(Variables.doorMaxPosition * Variables.lengthDoorSpawner / 2 * (_isTheLastDoor ? lastDoorFactor : 1), 0); //offsetlateral max if it's not the last doors to give space to the LastDoorEffect Script

        if (_position == Variables.Lane.LEFT)
        {
            offsetLateral = -offsetLateralMax;
        }
        if (_position == Variables.Lane.RIGHT)
        {
            offsetLateral = offsetLateralMax;
        }

        if(!Variables.gameIsPaused) transform.localPosition = new Vector3(offsetLateral, 0, transform.localPosition.z - 1 * Variables.speedDoors * Time.fixedDeltaTime * Variables.scaleEnvi); //Translate by fixed time
        
    }

    private void OnTriggerEnter(Collider collision) //OnTriggerEnter, to either increment success or Missed
    {
        if(!_notMissed && collision.CompareTag("Plane"))    
        {
            Variables.success += 1;
            _notMissed = true;
            flagHasEntered = true;
            dSpawner.ShowScore(1, transform.position);
        }
        else if(collision.CompareTag("Descorer") && !_isInvisible) 
        {
            if (!_notMissed)
            {
                Variables.missed += 1;
            }
        }
        else if(collision.CompareTag("Despawner"))   //Also destroy the object 
        {
            Destroy(gameObject);
        }
    }
}
