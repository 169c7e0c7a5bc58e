using UnityEngine;

public class DoorSpawner : MonoBehaviour
{
    [SerializeField] private GameObject _objectScore; //Prefab of the score
    [SerializeField] private GameObject _player;  //Reference to the player
    [SerializeField] private AudioSource _winSound; //Sounds of Anchors
    [SerializeField] private AudioSource _lostSound;    //Sounds of the Bar
    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowScore(float s, Vector3 pos)
    {
        if (s > 0 ) //Show the score when you get one point
        {
            var score = Instantiate(_objectScore);  //Create a new score
            score.transform.position = new Vector3(pos.x, Variables.offsetYScore, pos.z); //Translate it at the right positions
            score.transform.forward = (score.transform.position - _player.transform.position).normalized;  //Make sure it's facing the player
            _winSound.Play(); //Play sound
        }
        else
        {
            _lostSound.Play(); //Play sound
        }

    }

    private void OnDrawGizmos() //Draw a Gizmo to see where the space is (not really usefull right now cause door won't spawn elsewhere that on the x axis)
    {
        Gizmos.color = new Color(1, 0, 0, .5f);
        Gizmos.DrawCube(transform.position, new Vector3(Variables.lengthDoorSpawner * transform.localScale.x, transform.localScale.y, transform.localScale.z));
    }
}
