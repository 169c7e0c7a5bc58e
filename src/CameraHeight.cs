using UnityEngine;

public class CameraHeight : MonoBehaviour
{
    private Vector3 _original;  
    [SerializeField] private GameObject _cameraVR;  //Reference to the VR camera
    [SerializeField] private GameObject[] _views; //All the possible cameras views
    [SerializeField] private int _currentView; //Number of the current view

    private void Awake() {
        _original = _cameraVR.transform.localPosition;
    }

    private void Start() {
        
    }

    public void Recenter() {
        _original = _cameraVR.transform.localPosition;
    }
    
    
    private void LateUpdate() {
        transform.position = _views[_currentView].transform.position + new Vector3(0, Variables.offsetHeight*0.01f, 0); //Update camera position 
        transform.localPosition -= _original;
        Variables.offsetYScore = transform.position.y; //Upadate score 
    }
}
