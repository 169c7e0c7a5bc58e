using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// Motion VR AxisFeedback
    /// ----------------------
    ///
    /// This class is used to display percentage of the modifier after factorisaton on an "indicator panel."
    ///
    /// </summary>
    public class MotionVR_AxisFeedBack : MonoBehaviour
    {
        /// <summary>
        /// Line renderer used to create the surface of the 2D axis area
        /// </summary>
        public UILineRenderer area2Axis;

        /// <summary>
        /// Top limit sprite of the 1D axis area
        /// </summary>
        public Slider area1AxisTop;

        /// <summary>
        /// Bottom limit sprite of the 1D axis area
        /// </summary>
        public Slider area1AxisBottom;

        /// <summary>
        /// 2D cursor
        /// </summary>
        public RectTransform cursor2Axis;

        /// <summary>
        /// 1D cursor
        /// </summary>
        public Slider cursor1Axis;

        public Text TextInformations;

        public Text informationFrontLabel;
        public Text informationFrontValue;
        public Text informationFrontMax;

        public Text informationRearLabel;
        public Text informationRearValue;
        public Text informationRearMax;

        public Text informationLeftLabel;
        public Text informationLeftValue;
        public Text informationLeftMax;

        public Text informationRightLabel;
        public Text informationRightValue;
        public Text informationRightMax;

        public Text informationTopLabel;
        public Text informationTopValue;
        public Text informationTopMax;

        public Text informationBottomLabel;
        public Text informationBottomValue;
        public Text informationBottomMax;

        /// <summary>
        /// Coroutine used to make a smooth refresh
        /// </summary>
        private Coroutine C_SmoothRefresh;

        /// <summary>
        /// Function called when the AxisFeedback is created
        /// </summary>
        private void Start()
        {
            Translations();

            TextInformations.text = translation_informations;
            informationFrontLabel.text = translation_front;
            informationRearLabel.text = translation_rear;
            informationLeftLabel.text = translation_left;
            informationRightLabel.text = translation_right;
            informationTopLabel.text = translation_top;
            informationBottomLabel.text = translation_bottom;
        }

        /// <summary>
        /// Function called in every frame
        /// </summary>
        private void Update()
        {
            Place2DCursor(cursor2Axis, MotionVR_Manager.instance != null ? MotionVR_Manager.GetModifiers().ToNormalizedVector2() : Vector2.one / 2);
            Refresh2DAxisPanel();

            Place1DCursor(cursor1Axis, MotionVR_Manager.instance != null ? (MotionVR_Manager.GetModifiers().Heave + 1f) / 2f : 0.5f);
            Refresh1DAxisPanel();

            if (this.gameObject != null && this.gameObject.activeSelf)
                RefreshInformationsPanel();
        }

        /// <summary>
        /// Function used to refresh the 2D axis area with values from MotionVR_Manager
        /// </summary>
        private void Refresh2DAxisPanel()
        {
            if (MotionVR_Manager.instance != null && MotionVR_Manager.GetCurrentFactors() != null)
                FillLineRenderer(MotionVR_Manager.GetCurrentFactors().Factor_Front, MotionVR_Manager.GetCurrentFactors().Factor_Rear, MotionVR_Manager.GetCurrentFactors().Factor_Left, MotionVR_Manager.GetCurrentFactors().Factor_Right, 60);
            else
                FillLineRenderer(1f, 1f, 1f, 1f, 60);
        }

        /// <summary>
        /// Function used to refresh the 1D axis area with values from MotionVR_Manager
        /// </summary>
        private void Refresh1DAxisPanel()
        {
            if (MotionVR_Manager.instance != null && MotionVR_Manager.GetCurrentFactors() != null)
            {
                area1AxisTop.normalizedValue = Mathf.Clamp(1f - MotionVR_Manager.GetCurrentFactors().Factor_Up, 0.05f, 1f);
                area1AxisBottom.normalizedValue = Mathf.Clamp(1f - MotionVR_Manager.GetCurrentFactors().Factor_Down, 0.05f, 1f);
            }
            else
            {
                area1AxisTop.normalizedValue = 0.05f;
                area1AxisBottom.normalizedValue = 0.05f;
            }
        }

        /// <summary>
        /// Function used to create a 2D area in UILineRenderer
        /// </summary>
        /// <param name="frontFactor">Front percent of the area</param>
        /// <param name="rearFactor">Rear percent of the area</param>
        /// <param name="leftFactor">Left percent of the area</param>
        /// <param name="rightFactor">Right percent of the area</param>
        /// <param name="pointsCount">Number of points needed to create the area</param>
        private void FillLineRenderer(float frontFactor = 1f, float rearFactor = 1f, float leftFactor = 1f, float rightFactor = 1f, int pointsCount = 60)
        {
            Vector2[] vectors = new Vector2[pointsCount + 1];

            for (int i = 0; i < vectors.Length; i++)
            {
                float angle = i * 360f / pointsCount;

                float x = Mathf.Cos(angle * Mathf.Deg2Rad) * ((angle > 90 && angle < 270) ? leftFactor : rightFactor);
                float y = Mathf.Sin(angle * Mathf.Deg2Rad) * ((angle > 0 && angle < 180) ? frontFactor : rearFactor);

                vectors[i] = (new Vector2(x, y) + Vector2.one) / 2;
            }

            area2Axis.Points = vectors;
        }

        /// <summary>
        /// Function used to place a 2D cursor at a position
        /// </summary>
        /// <param name="cursor">Cursors which will be move</param>
        /// <param name="localAnchor">Position wanted</param>
        private void Place2DCursor(RectTransform cursor, Vector2 localAnchor)
        {
            localAnchor -= new Vector2(0.5f, 0.5f);

            if (localAnchor.magnitude > 0.5f)
                localAnchor = localAnchor.normalized * 0.5f;

            cursor.anchorMin = cursor.anchorMax = localAnchor + new Vector2(0.5f, 0.5f);
        }

        /// <summary>
        /// Function used to place a 1D cursor at a position
        /// </summary>
        /// <param name="cursor">Cursor which will be move</param>
        /// <param name="value">Position wanted</param>
        private void Place1DCursor(Slider cursor, float value)
        {
            cursor.normalizedValue = Mathf.Clamp(value, 0.025f, 0.975f);
        }

        private void RefreshInformationsPanel()
        {
            if (MotionVR_UserSettings.GetPlatformType() == PlatformType.None)
                return;

            LogicalModifiers logicalModifiers = MotionVR_Manager.GetModifiers();

            informationFrontValue.text = (logicalModifiers.Pitch > 0f ? (MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE * logicalModifiers.Pitch) : 0).ToString("F1");
            informationRearValue.text = (logicalModifiers.Pitch < 0f ? (-MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE * logicalModifiers.Pitch) : 0).ToString("F1");

            informationLeftValue.text = (logicalModifiers.Roll < 0 ? (-MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE * logicalModifiers.Roll) : 0).ToString("F1");
            informationRightValue.text = (logicalModifiers.Roll > 0 ? (MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE * logicalModifiers.Roll) : 0).ToString("F1");

            informationTopValue.text = (logicalModifiers.Heave > 0 ? (MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE * logicalModifiers.Heave) : 0).ToString("F1");
            informationBottomValue.text = (logicalModifiers.Heave < 0 ? (-MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE * logicalModifiers.Heave) : 0).ToString("F1");

            informationFrontMax.text = MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE.ToString("F1") + " °";
            informationRearMax.text = MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE.ToString("F1") + " °";
            informationLeftMax.text = MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE.ToString("F1") + " °";
            informationRightMax.text = MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE.ToString("F1") + " °";
            informationTopMax.text = MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE.ToString("F1");
            informationBottomMax.text = MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE.ToString("F1");
        }

        string translation_informations = "Informations";
        string translation_front = "Avant";
        string translation_rear = "Arrière";
        string translation_left = "Gauche";
        string translation_right = "Droite";
        string translation_top = "Haut";
        string translation_bottom = "Bas";

        private void Translations()
        {
            translation_informations = Translation("Informations", "Informations");
            translation_front = Translation("Front", "Avant");
            translation_rear = Translation("Rear", "Arrière");
            translation_left = Translation("Left", "Gauche");
            translation_right = Translation("Right", "Droite");
            translation_top = Translation("Up", "Haut");
            translation_bottom = Translation("Down", "Bas");
        }
        private string Translation(string en, string fr)
        {
            return LocalizationManager.CurrentLanguage == "French" ? fr : en;
        }

        private string UnitConversion_cm_or_inch_and_feet(float value, bool showUnit = false, string format = "F2")
        {
            if (LocalizationManager.CurrentLanguage == "French")
                return value.ToString(format) + (showUnit ? " cm" : "");
            else
            {
                if (value * 0.0328084f >= 1)
                    return (value * 0.0328084f).ToString(format) + (showUnit ? " ft" : "");
                else
                    return (value * 0.393701f).ToString(format) + (showUnit ? " \"" : "");
            }
        }
    }
}
