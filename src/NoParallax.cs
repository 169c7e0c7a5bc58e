using UnityEngine;

public class NoParallax : MonoBehaviour
{
    private Vector3 _originalPosition = Vector3.zero; //Original position to be sure it won't drift back and forth
    [SerializeField] private GameObject _viewCamera;    //Reference to the camera moving
    // Start is called before the first frame update
    void Start()
    {
        _originalPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = new Vector3(_originalPosition.x + _viewCamera.transform.position.x, transform.position.y, transform.position.z); //Update the position
    }
}
