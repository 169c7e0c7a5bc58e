/*
 * Component whose Start and Update are empty, so it does nothing at runtime.
 */
using UnityEngine;
using LorreNix.MathFunctions;

public class TestCompression : MonoBehaviour {

    // Start is called before the first frame update
    void Start ()
    {
    }

    // Update is called once per frame
    void Update () {
    }
}
