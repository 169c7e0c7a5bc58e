using UnityEngine;

public class DoorStretch : MonoBehaviour
{
    private Vector3 _originalScalingPlat = new Vector3(0, 0, 0);    //Original scale of the platform
    private Vector3 _originalColliderSize = new Vector3(0, 0, 0);   //Original size of the collider

    [SerializeField] private GameObject _platform;  //Reference to platform

    private Vector3 _originalPositionP1 = new Vector3(0, 0, 0);     //Original position of pole 1

    [SerializeField] private GameObject _poleOne;   //Reference to Pole 1 if left
    private Vector3 _originalPositionP2 = new Vector3(0, 0, 0);

    [SerializeField] private GameObject _poleTwo;   //Reference to Pole 2 if right

    [SerializeField] private BoxCollider _collider; //Reference to collider

    private Vector3 _originalPositionC1 = new Vector3(0, 0, 0); 

    [SerializeField] private GameObject _cornerLeft;    //Reference to corner left 
    private Vector3 _originalPositionC2 = new Vector3(0, 0, 0);

    [SerializeField] private GameObject _cornerRight;   //Reference to corner right

    private float maxSpacing = 2f;  //Maximum space multiplication

    public GameObject GetCornerLeft //Get function to know position in the Rope configuration script
    {
        get { return _cornerLeft; }
    }

    public GameObject GetCornerRight    //Same for the right
    {
        get { return _cornerRight; }
    }
  
    void Awake()
    {
        _originalScalingPlat = _platform.transform.localScale;  
        _originalColliderSize = _collider.size;
        _originalPositionP1 = _poleOne.transform.localPosition;
        _originalPositionP2 = _poleTwo.transform.localPosition;
        _originalPositionC1 = _cornerLeft.transform.localPosition;
        _originalPositionC2 = _cornerRight.transform.localPosition;
    }

    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
        float spacing = maxSpacing * Variables.doorLength;  //Equation will be for each part of the doors
        _poleOne.transform.localPosition = _originalPositionP1 + new Vector3(0, 0, spacing);  //New position based on the current door length
        _poleTwo.transform.localPosition = _originalPositionP2 + new Vector3(0, 0, -spacing);   
        _cornerLeft.transform.localPosition = _originalPositionC1 + new Vector3(0, 0, spacing);
        _cornerRight.transform.localPosition = _originalPositionC2 + new Vector3(0, 0, -spacing);
        _platform.transform.localScale = new Vector3(_originalScalingPlat.x, 
            _originalScalingPlat.y * (1 + spacing/1.9f),
            _originalScalingPlat.z);
        _collider.size = _originalColliderSize + new Vector3(spacing*1.1f, 0f, 0f);
    }
}
