/*
 * Shows or hides the StaticVR and MotionVR sub-panels and their shared background according to
 * each manager's activated flag, then forces the vertical layout to recompute. The first instance
 * to awake becomes the shared instance.
 */
using UnityEngine;
using UnityEngine.UI;

using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;


namespace LorreNix.PlatformPackage
{
    public class SubPlatformPanel_UIManager : MonoBehaviour
    {
        public Image SubPanel_BackgroundImage;
        public GameObject SubPanel_StaticVR;
        public GameObject SubPanel_MotionVR;
        public GameObject SubPanel_AmplitudePresets_MotionVR;
      
        public static SubPlatformPanel_UIManager instance;

        void Awake()
        {
            if (instance == null) {
                instance = this;
            } else {
                // Destroy(this) removes only this duplicate component; its GameObject stays.
                Destroy(this);
            }
        }

        

        // ========================================
        // Display sub platform panels

        public void ToggleStaticVRSubPanel( bool isVisible )
        {
            // Background
            // Hide background if there is only one platform element visible
            SubPanel_BackgroundImage.enabled = ( StaticVR_Manager.instance.activated & isVisible ) || MotionVR_Manager.instance.activated;
            
            // The StaticVR panel needs both the manager activated and isVisible; & on two bools
            // acts as a logical and.
            SubPanel_StaticVR.SetActive ( StaticVR_Manager.instance.activated & isVisible );

            RefreshLayoutGroup();
        }

        public void ToggleMotionVRSubPanel( bool isVisible )
        {
            // The MotionVR panel follows activated alone and ignores isVisible; only the amplitude
            // presets also need isVisible.
            SubPanel_MotionVR.SetActive ( MotionVR_Manager.instance.activated );

            SubPanel_AmplitudePresets_MotionVR.SetActive ( MotionVR_Manager.instance.activated & isVisible );

            RefreshLayoutGroup();
        }

        private void RefreshLayoutGroup()
        {
            // Canvases are updated first so the layout group works from current sizes;
            // GetComponent needs a VerticalLayoutGroup on this same GameObject.
            Canvas.ForceUpdateCanvases();

            GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
        }
    }
}
