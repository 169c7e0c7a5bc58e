/*
 * Shows a live preview of both plates. Each frame it places the left, right and combined
 * centre-of-pressure cursors, clamped to a frame sized to the plates plus their gap. A coroutine
 * refreshes the smoothed total weight every half second of real time. Labels are English or French
 * depending on the current language, Tare forwards to the manager's shared input, and setting
 * isVisible also toggles the panel in SubPlatformPanel_UIManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.StaticVR;
using I2.Loc;
using UnityEngine.EventSystems;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_SubUIManager : MonoBehaviour
    {
        private bool initialized = false;
        [SerializeField] private bool _isVisible;
        public bool isVisible { get { return _isVisible; } set { _isVisible = value; SubPlatformPanel_UIManager.instance.ToggleStaticVRSubPanel(value); } }
        public GameObject SubPanel = null;

        [Header("StaticVR - Preview raw")]
        public RectTransform Cursor_Left;
        public RectTransform Cursor_Right;
        public RectTransform Cursor_Global;
        public Text Text_Title;
        public Text Text_TotalWeight;
        public Text Text_Tare;

        public AspectRatioFitter aspectRatioFitter;

        private Coroutine C_ShowInformationPopup = null;

        private string translation_totalWeight;
        private string translation_tare;
        private string translation_title;

        private void Start()
        {
            Translations();

            // On the first Start, InterfaceToValues runs, and it currently has an empty body.
            if (!initialized)
            {
                InterfaceToValues();
                initialized = true;
            }
            else
            {
                ValuesToInterface();
            }

            Text_Title.text = translation_title;
            Text_Tare.text = translation_tare;

            // The loop ends once the object is inactive, so a newly activated object needs Start
            // to run again before the text refreshes.
            StartCoroutine(RefreshTexts());

            SubPlatformPanel_UIManager.instance.ToggleStaticVRSubPanel(isVisible);
        }

        private void Update()
        {
            ValuesToInterface();
        }

        public void Tare()
        {
            StaticVR_Manager.Input.Tare();
        }

        private void ValuesToInterface()
        {
            // Raw, unsmoothed positions are used, so the cursors follow every change at once.
            PlaceCursor(Cursor_Left, StaticVR_Manager.Input.GetLeftCenterOfPressure(false));
            PlaceCursor(Cursor_Right, StaticVR_Manager.Input.GetRigthCenterOfPressure(false));
            PlaceCursor(Cursor_Global, StaticVR_Manager.Input.GetGlobalCenterOfPressure(false));

            Vector2 Size = StaticVR_Manager.GetPlatformsSize();
            Vector2 Gap = StaticVR_Manager.GetPlatformsGap();

            // For example, plates 0.5 by 0.3 with a gap of (0.1, 0) give (0.5 + 0.1) / 0.3 = 2.
            aspectRatioFitter.aspectRatio = (Size.x + Gap.x) / (Size.y + Gap.y);
        }

        IEnumerator RefreshTexts()
        {
            while (gameObject != null && gameObject.activeInHierarchy)
            {
                if (StaticVR_Manager.instance != null)
                {
                    // Shows one decimal and the unit "kg" in both languages.
                    Text_TotalWeight.text = translation_totalWeight + '\n'
                        + StaticVR_Manager.Input.GetTotalWeight(true).ToString("F1") + "kg";
                }

                // Real-time seconds keep the refresh going when the time scale is zero.
                yield return new WaitForSecondsRealtime(.5f);
            }
        }

        private void PlaceCursor(RectTransform cursor, Vector2 position)
        {
            // Clamped to 0..1 and with min equal to max, the cursor is pinned to that point of its
            // parent; for example, (1.3, -0.2) becomes (1, 0).
            Vector2 anchor = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            cursor.anchorMax = cursor.anchorMin = anchor;
        }

        #region Interface - Values Convertion
        private void InterfaceToValues()
        {
        }
        #endregion

        #region Translations

        private void Translations()
        {
            translation_title = Translation("StaticVR settings", "Paramètres de StaticVR");
            translation_totalWeight = Translation("Total weight:", "Poids total :");
            translation_tare = Translation("Tare", "Tare");
        }

        private string Translation(string en, string fr)
        {
            // Only an exact match on "French" selects French; every other language gets English.
            if (LocalizationManager.CurrentLanguage == "French") return fr;
            else return en;
        }

        private string UnitConversion_kg_or_lbs(float value, bool showUnit = false, string format = "F2")
        {
            if (LocalizationManager.CurrentLanguage == "French")
            {
                return value.ToString(format) + (showUnit ? " kg" : "");
            }
            else
            {
                // Converts kilograms to pounds; for example, 10 kg gives 22.0462, shown as "22.05
                // lbs" with the default format.
                return (value * 2.20462f).ToString(format) + (showUnit ? " lbs" : "");
            }
        }
        #endregion

    }
}
