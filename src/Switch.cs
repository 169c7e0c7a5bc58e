/*
 * An on/off UI switch, read and set through isOn.
 */
using UnityEngine;

public class Switch : MonoBehaviour
{
    public bool isOn;
}
