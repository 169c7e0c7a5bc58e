using UnityEngine;

public class LineRendererCorde : MonoBehaviour
{
    private Vector3 _positionTopLeft = new Vector3(0, 0, 0);    //Position top left
    private Vector3 _positionTopRight = new Vector3(0, 0, 0);   //Position top right
    private Vector3 _positionBottomLeft = new Vector3(0, 0, 0); //Position bottom left
    private Vector3 _positionBottomRight = new Vector3(0, 0, 0);    //Position bottom right
    public GameObject doorBegin;    //First  door
    public GameObject doorEnd;  //Second door
    [SerializeField] private GameObject _rope;  //Prefab of the rope
    private GameObject _ropeInstanceLeft;   //New left rope to be instantiated
    private GameObject _ropeInstanceRight;  //New right rope to be instantiated

    private GameObject _cornerLeftFront;    
    private GameObject _cornerRightFront;   
    private GameObject _cornerLeftBack;    
    private GameObject _cornerRightBack;
    
    private float distanceMaxBetweenDoor;

    private GameObject _plane;  //Plane object
    private DoorSpawner _dSpawner;  //DoorSpawner

    private bool hasBeenInit;   //whether or not it has been initialized
    private bool _wasInside;    //Whether we have been inside the area and then got out
    private bool _oneTime;  //One time bool to be sure you choose

    // Start is called before the first frame update
    void Start()
    {
        _plane = GameObject.FindGameObjectWithTag("Plane"); //get plane
        _dSpawner = GameObject.FindGameObjectWithTag("DoorSpawner").GetComponent<DoorSpawner>();    //get door spawner
        _ropeInstanceLeft = Instantiate(_rope, new Vector3(0, -2, 0), Quaternion.identity);     //Instantiate the left rope
        _ropeInstanceRight = Instantiate(_rope, new Vector3(0, -2, 0), Quaternion.identity);    //Instantiate the right rope
    }

    // Update is called once per frame
    void Update()
    {
        if(doorEnd != null) //Test so it can not delete itself cause the doors hasn't been instantiated yet
        {
            hasBeenInit = true;
        }
        if(doorBegin == null && doorEnd == null && hasBeenInit) //destruction of the doors and itself
        {
            if(_positionBottomLeft != new Vector3(0, 0, 0) && _positionTopLeft != new Vector3(0, 0, 0)) //Just to be sure it's initialized
            {
                Destroy(_ropeInstanceLeft);
                Destroy(_ropeInstanceRight);
                Destroy(gameObject);
            }
        }
        if(doorBegin == null && _positionBottomLeft == new Vector3(0, 0, 0)) //If it hasn't been initialized
        {
            return; //Get out 
        }
        if (doorBegin != null && _positionBottomLeft == new Vector3(0, 0, 0)) //If it hasn't been initialized
        {
            _cornerLeftFront = doorBegin.GetComponentInChildren<DoorStretch>().GetCornerLeft;   //Get doors scripts from children
            _cornerRightFront = doorBegin.GetComponentInChildren<DoorStretch>().GetCornerRight;

            _positionBottomLeft = _cornerLeftFront.transform.position;  //Update bottom Left position
            _positionBottomRight = _cornerRightFront.transform.position;    //Update bottom Right position

        }
        if(doorBegin != null) //If it's the first part of the rope
        {
            _positionTopLeft = _cornerLeftFront.transform.position;  //Update top Left position
            _positionTopRight = _cornerRightFront.transform.position;   //Update top Right position
        }
        if(doorEnd != null && doorBegin == null) //If it's the second part of the rope
        {
            _positionTopLeft = new Vector3(_positionBottomLeft.x, _positionBottomLeft.y, _positionBottomLeft.z - distanceMaxBetweenDoor); //Position top left with the distanceMax from the bottomLeft
            _positionTopRight = new Vector3(_positionBottomRight.x, _positionBottomRight.y, _positionBottomRight.z - distanceMaxBetweenDoor);   //Position top right with the distanceMax from the bottomRight
        }
        if(doorEnd != null) //Second part again
        {
            if(_cornerLeftBack == null) //Set the scripts once will fix a bug
            {
                _cornerLeftBack = doorEnd.GetComponentInChildren<DoorStretch>().GetCornerLeft;
                _cornerRightBack = doorEnd.GetComponentInChildren<DoorStretch>().GetCornerRight;
            }
            _positionBottomLeft = _cornerLeftBack.transform.position;
            _positionBottomRight = _cornerRightBack.transform.position;
        }
        distanceMaxBetweenDoor = Mathf.Max(distanceMaxBetweenDoor, _positionBottomLeft.z - _positionTopLeft.z);    //Update distanceMaxBetweenDoor
        float angle = Vector2.SignedAngle(new Vector2(0, 1),
            new Vector2(_positionBottomLeft.x, _positionBottomLeft.z) -
            new Vector2(_positionTopLeft.x, _positionTopLeft.z)); //Angle calculation for rotation of the Line rendered object
        _ropeInstanceLeft.transform.position = new Vector3(_positionBottomLeft.x, _positionBottomLeft.y, (_positionBottomLeft.z + _positionTopLeft.z) / 2); //Translate to initial position
        _ropeInstanceLeft.transform.rotation = Quaternion.identity; //Identity quaternion to reset rotation
        _ropeInstanceLeft.transform.Translate(0, 0, (_positionBottomLeft.z - _positionTopLeft.z) / 2);  //Translate by the distance of the half of the left rope
        _ropeInstanceLeft.transform.Rotate(0, -angle, 0);   //Rotate "c un tournage"
        _ropeInstanceLeft.transform.Translate(0, 0, -(_positionBottomLeft.z - _positionTopLeft.z) / 2); //Translate to the water
        _ropeInstanceLeft.transform.localScale = new Vector3(Variables.scaleEnvi, Variables.scaleEnvi, distanceMaxBetweenDoor * 1.01f - 0.07f); //Scaling 
        _ropeInstanceLeft.GetComponentInChildren<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(distanceMaxBetweenDoor/2, 1)); //Texture scaling
        _ropeInstanceRight.transform.position = new Vector3(_positionBottomRight.x, _positionBottomRight.y, (_positionBottomRight.z + _positionTopRight.z) / 2); //Translate to initial position
        _ropeInstanceRight.transform.localScale = new Vector3(Variables.scaleEnvi, Variables.scaleEnvi, distanceMaxBetweenDoor * 1.01f - 0.07f); //Scaling
        _ropeInstanceRight.GetComponentInChildren<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(distanceMaxBetweenDoor / 2, 1)); //Texture Scaling
        _ropeInstanceRight.transform.rotation = Quaternion.identity;   //Identity quaternion to reset rotation
        _ropeInstanceRight.transform.Translate(0, 0, (_positionBottomRight.z - _positionTopRight.z) / 2);   //Translate by the distance of the half of the right rope
        _ropeInstanceRight.transform.Rotate(0, -angle, 0);  //Rotate "c un tournage"
        _ropeInstanceRight.transform.Translate(0, 0, -(_positionBottomRight.z - _positionTopRight.z) / 2);  ///Translate to the water
        Vector3 center =  _plane.GetComponent<BoxCollider>().bounds.center; //Get plane's center
        Vector2 center2D = new Vector2(center.x, center.z); //Get its position in 2D
        Vector2 BottomRight = new Vector2(_positionBottomRight.x, _positionBottomRight.z);  //Bottom right in 2D
        Vector2 TopRight = new Vector2(_positionTopRight.x, _positionTopRight.z);   //Top right in 2D
        Vector2 BottomLeft = new Vector2(_positionBottomLeft.x, _positionBottomLeft.z);  //Bottom left in 2D
        Vector2 TopLeft = new Vector2(_positionTopLeft.x, _positionTopLeft.z);  //Top left in 2D
        bool inside = (PointInTriangle(center2D, BottomRight, TopRight, BottomLeft) || PointInTriangle(center2D, BottomLeft, TopRight, TopLeft)); //Check if center is in the rectangle (whether or not it misses the doors
        if (!_oneTime && inside)    //If one time bool, inside and still not crossed the doors
        {
            _wasInside = true;
        }
        else if(_wasInside && !inside && _positionBottomRight.z >= center.z && _positionTopRight.z <= center.z) //It's crossing the doors after being inside
        {
            _wasInside = false;
            _oneTime = true; 
            Variables.missed += 1;  //Update variable
            _dSpawner.ShowScore(-1, transform.position);    //Show score
        }
    }
        
    public static bool PointInTriangle(Vector2 p, Vector2 p0, Vector2 p1, Vector2 p2)   //Function to check whether a point is inside a triangle
    {
        var s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
        var t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

        if ((s < 0) != (t < 0))
            return false;

        var A = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;
        return A < 0 ?
                (s <= 0 && s + t >= A) :
                (s >= 0 && s + t <= A);
    }
}
