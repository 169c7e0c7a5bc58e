/*
 * Holds one CommunicationParameter in a public field for other components to use.
 */
using UnityEngine;

public class CommunicationManagerPersistentData : MonoBehaviour
{
    public CommunicationParameter CopiedParameter;
}
