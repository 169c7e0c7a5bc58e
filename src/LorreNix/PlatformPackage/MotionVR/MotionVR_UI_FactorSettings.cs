using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage.MotionVR
{
    public class MotionVR_UI_FactorSettings : MonoBehaviour
    {
        /// <summary>
        /// Main slider
        /// </summary>
        public Slider Slider_Factor_Global;
        /// <summary>
        /// Vertical factor
        /// </summary>
        public Slider Slider_Factor_Vertical;
        /// <summary>
        /// Pitch Axis sliders
        /// </summary>
        [Space(10)]
        public Slider Slider_Factor_Front;
        public Slider Slider_Factor_Rear;
        /// <summary>
        /// Roll Axis sliders
        /// </summary>
        public Slider Slider_Factor_Left;
        public Slider Slider_Factor_Right;

        /// <summary>
        /// Heave Axis sliders
        /// </summary>
        [Space(10)]
        public Slider Slider_Factor_Up;
        public Slider Slider_Factor_Down;

        /// <summary>
        /// Update the values with the current factor
        /// </summary>
        /// <param name="motionVR_Factors"></param>
        public void ValuesToInterface(MotionVR_Factors motionVR_Factors)
        {
            Slider_Factor_Front.normalizedValue = motionVR_Factors.factor_Front;
            Slider_Factor_Rear.normalizedValue = motionVR_Factors.factor_Rear;
            Slider_Factor_Left.normalizedValue = motionVR_Factors.factor_Left;
            Slider_Factor_Right.normalizedValue = motionVR_Factors.factor_Right;
            Slider_Factor_Up.normalizedValue = motionVR_Factors.factor_Up;
            Slider_Factor_Down.normalizedValue = motionVR_Factors.factor_Down;
        }
    }
}
