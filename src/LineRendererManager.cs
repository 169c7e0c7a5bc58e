using UnityEngine;

public class LineRendererManager : MonoBehaviour
{  
    [SerializeField] private GameObject _LineRendererObj;   //Reference to LineRendererObject

    public GameObject CreateRope(GameObject firstDoor) //Function to create Line Renderer
    {
        var newObject = Instantiate(_LineRendererObj); //Instantiate
        newObject.GetComponent<LineRendererCorde>().doorBegin = firstDoor; //Define first Door
        return newObject; //Send reference for security purpose
    }
}
