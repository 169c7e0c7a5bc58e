/*
 * Shows a French or English waiting overlay while the current platform system is valid and
 * connected but not yet initialized. The check is repeated every frame.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.MotionVR;

public class StartButtonBlocker : MonoBehaviour {
    public GameObject content;
    public Text MainText;
    public Text SubText;

    private void Start() {
        if (!content) {
            // With no content assigned, the first child is used. An object without children throws
            // here.
            content = gameObject.transform
                .GetChild(0).gameObject;
        }

        if (LocalizationManager.CurrentLanguage == "French") {
            MainText.text = "INITIALISATION DE LA MOTIONVR";
            SubText.text = "Veuillez patienter...";
        } else {
            MainText.text = "MOTIONVR INITIALIZATION";
            SubText.text = "Please wait...";
        }

        // Unlike Update, this ignores initialization, so an already initialized platform still
        // shows the overlay until the first Update.
        content.SetActive(MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetCurrentSystem().isPlatformConnected);
    }

    private void Update() {
        content.SetActive(MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetCurrentSystem().isPlatformConnected &&
            !MotionVR_Manager.GetCurrentSystem().isPlatformInitialized);
    }
}
