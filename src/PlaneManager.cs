/*
 * Moves and banks the plane each physics step from the shared horizontalAxe, relative to the
 * position captured in Awake.
 */
using UnityEngine;

public class PlaneManager : MonoBehaviour
{

    [SerializeField]
    private GameObject _plane;

    private Vector3 _originalPosition;

    void Awake()
    {
        _originalPosition = _plane.transform.position;
    }

    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        // The plane slides opposite to horizontalAxe.
        _plane.transform.position = new Vector3(_originalPosition.x + -Variables.horizontalAxe, _originalPosition.y, _originalPosition.z);

        // Bank is horizontalAxe / limitHorizontal, clamped to ±1 because horizontalAxe can exceed
        // the limit, times maxTurnAngle; half the limit gives half the turn angle.
        _plane.transform.rotation = Quaternion.Euler(
            0,
            0,
            Mathf.Clamp(Variables.horizontalAxe / Variables.limitHorizontal, -1f, 1f) * Variables.maxTurnAngle
        );
    }
}
