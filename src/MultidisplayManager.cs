/*
 * At startup, picks second-screen mode or VR mode from the enableSecondScreenDisplay setting. In
 * screen mode, it activates a second monitor if one exists and turns off XR rendering. It then
 * enables the 2D camera and attaches it to the main camera so the 2D camera follows the headset
 * pose. In VR mode, it only disables the 2D camera.
 */
using UnityEngine;


public class MultidisplayManager : MonoBehaviour
{
    public Transform mainCamera;
    public Transform secondScreenCamera;

    public Color debugColor = new Color(0.5f, 0.25f, 0);
    string debugPrefixe = "";

    private void Start()
    {
        // Wraps a bold [MultiDisplay] tag in a rich-text color tag built from debugColor, for use
        // by every log line of this component.
        debugPrefixe = "<color=#" + ColorUtility.ToHtmlStringRGB(debugColor) + "><b>[MultiDisplay]</b></color> ";

        if (IsMultidisplayEnabled())
        {
            Debug.Log(debugPrefixe + "Display detected : " + Display.displays.Length);

            // Activate Second display
            if (Display.displays.Length > 1)
                Display.displays[1].Activate(Display.displays[1].systemWidth, Display.displays[1].systemHeight, 60);

            // desactive VR view
            UnityEngine.XR.XRSettings.enabled = false;

            // Activate 2D screen camera
            secondScreenCamera.gameObject.SetActive(true);

            // Reparent second camera to main camera, then reset its position and rotation
            secondScreenCamera.SetParent(mainCamera);
            // Zeroing the local transform makes the 2D camera share the main camera's exact
            // position and rotation.
            secondScreenCamera.localPosition = Vector3.zero;
            secondScreenCamera.localEulerAngles = Vector3.zero;
            secondScreenCamera.localScale = Vector3.one;

            Debug.Log(debugPrefixe + "Display screen mode!");
        }
        else
        {
            // Desactivate 2D screen camera
            secondScreenCamera.gameObject.SetActive(false);

            Debug.Log(debugPrefixe + "Display VR mode!");
        }
    }

    /// <summary>
    /// Returns false when the key is missing or when reading it throws. Examples are
    /// Settings.instance not yet being set, or a value such as yes that bool.Parse rejects.
    /// </summary>
    bool IsMultidisplayEnabled()
    {
        try
        {
            if (Settings.Exists("enableSecondScreenDisplay"))
                return Settings.GetBool("enableSecondScreenDisplay");
        }
        catch (System.Exception e)
        {
            Debug.Log(debugPrefixe + "Can't check for parameter : enableSecondScreenDisplay");
        }

        return false;
    }
}
