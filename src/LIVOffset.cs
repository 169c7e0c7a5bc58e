/*
 * Each frame zeroes the local position of this object and all its descendants, then places it at
 * offset.
 */
using UnityEngine;

public class LIVOffset : MonoBehaviour
{
    public Vector3 offset;

    // Update is called once per frame
    void Update()
    {
        ResetChild(transform);
        transform.localPosition = offset;

        // Input applies from the next frame on.
        offset += (Vector3.right * Input.GetAxis("Horizontal") + Vector3.up * Input.GetAxis("Vertical"));
    }

    void ResetChild(Transform transform)
    {
        transform.localPosition = Vector3.zero;
        foreach (Transform child in transform)
        {
            ResetChild(child);
        }
    }
}
