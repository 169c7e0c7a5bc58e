/*
 * Turns and moves the camera rig so the headset camera faces the same way as a target point and
 * stands over it. This runs at start and whenever C or joystick button 7 is pressed. The rig turns
 * only around Y, then shifts horizontally so the camera lands over basePosition, or over the world
 * origin when none is set. The rig floor sits at 0 in VR, or at screenModePlayerHeight in
 * second-screen mode.
 */
using UnityEngine;

public class SteamVR_Recenter : MonoBehaviour
{
    public Camera mainCamera;
    public Transform CameraRig;

    public float screenModePlayerHeight = 1.7f;

    public Transform basePosition;

    public static float CurrentRecenteredHeight;

    public static SteamVR_Recenter instance = null;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy(this) removes only the duplicate component, not its game object.
            Destroy(this);
        }
    }

    void Start()
    {
        Recenter();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7"))
        {
            Recenter();
        }
    }

    public void Recenter()
    {
        Vector3 targetPosition = basePosition == null ? Vector3.zero : basePosition.position;
        Vector3 targetForward = basePosition == null ? Vector3.forward : basePosition.forward;

        // Align rotation (Keep on Y only)

        float dAngle = Vector2.SignedAngle(new Vector2(mainCamera.transform.forward.x, mainCamera.transform.forward.z), new Vector2(targetForward.x, targetForward.z));
        // Example: a camera facing +X with a target facing +Z gives a signed angle of 90, so the
        // rig's yaw drops by 90 and the camera ends up facing +Z.
        CameraRig.localEulerAngles = Vector3.up * (CameraRig.localEulerAngles.y - dAngle);

        // Align position

        Vector3 dPosition = mainCamera.transform.position - CameraRig.position;

        // ScreenMode
        if(Settings.Exists("enableSecondScreenDisplay") && Settings.GetBool("enableSecondScreenDisplay"))
        {
            // The offset is measured after the rotation, so subtracting its x and z places the
            // camera over the target. A setting value that bool.Parse rejects makes GetBool throw
            // FormatException out of Recenter.
            CameraRig.position = new Vector3(targetPosition.x - dPosition.x, screenModePlayerHeight, targetPosition.z - dPosition.z);
        }
        // VR
        else
        {
            CameraRig.position = new Vector3(targetPosition.x - dPosition.x, 0f, targetPosition.z - dPosition.z);
        }

        // Read after the rig moves, so this is the camera's world height after recentering.
        CurrentRecenteredHeight = mainCamera.transform.position.y;
    }
}
