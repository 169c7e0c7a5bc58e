using UnityEngine;

public class PropellerAnim : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion rotation = transform.localRotation;  //Get the rotation
        rotation.eulerAngles += new Vector3(0, 0, Time.deltaTime * 200);    //Add the euler angles
        transform.localRotation = rotation; //Update the rotation
    }
}
