/*
 * Drives one amplitude slider for MotionVR. Start localizes the labels and sets the slider to the
 * largest of the six current direction factors. It then adds a listener that writes every slider
 * change to all six factors and copies it to each MotionVR_UIManager's slider. Update keeps the
 * percentage text current. LoadAmplitudePreset hands off to the first MotionVR_UIManager when one
 * exists; otherwise it animates this slider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using LorreNix.PlatformPackage.MotionVR;

namespace LorreNix.PlatformPackage.UI
{
    public class MotionVR_SubUIManager : MonoBehaviour
    {
        /// <summary>
        /// The setter notifies SubPlatformPanel_UIManager on every assignment; values set on the
        /// serialized field in the inspector bypass it, so Start pushes the state once.
        /// </summary>
        public bool isVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                SubPlatformPanel_UIManager.instance.ToggleMotionVRSubPanel(value);
            }
        }

        [SerializeField]
        private bool _isVisible = false;

        [Header ("MotionVR - Movement settings")]
        public Text TextTitleMovementSettings;

        public Text TextGlobalLabel;
        public Slider SliderGlobal;
        public Text TextGlobalFeedback;

        //vars
        private MotionVR_UIManager[] motionVR_UIManagers;

        //coroutines
        private Coroutine C_LoadAmplitudePreset;

        private string translation_global = "Globale";
        private string translation_info_settingsTitle = "Paramètres de MotionVR";

        private void Start ()
        {
            if (motionVR_UIManagers == null)
            {
                motionVR_UIManagers = FindObjectsOfType<MotionVR_UIManager> ();
            }

            if (motionVR_UIManagers == null)
            {
                motionVR_UIManagers = new MotionVR_UIManager[0];
            }

            Translations ();

            ValuesToInterface ();
            // The slider is set inside AssignListeners before the listener is added, so that
            // initial value is not written back to the factors.
            AssignListeners ();

            TextGlobalLabel.text = translation_global;

            TextTitleMovementSettings.text = translation_info_settingsTitle;
            SubPlatformPanel_UIManager.instance.ToggleMotionVRSubPanel (isVisible);
        }

        private void Update ()
        {
            ValuesToInterface ();
        }

        private void ValuesToInterface ()
        {
            // A slider value of 0.75 reads as "75%".
            TextGlobalFeedback.text = (SliderGlobal.value * 100f).ToString ("F0") + "%";
        }

        private void AssignListeners ()
        {
            // The largest factor wins. For example, front 0.5 and up 0.8 give a slider of 0.8, and
            // moving the slider then makes all six factors equal.
            SliderGlobal.value = Mathf.Max (
                MotionVR_Manager.GetCurrentFactors().Factor_Front,
                MotionVR_Manager.GetCurrentFactors().Factor_Rear,
                MotionVR_Manager.GetCurrentFactors().Factor_Left,
                MotionVR_Manager.GetCurrentFactors().Factor_Right,
                MotionVR_Manager.GetCurrentFactors().Factor_Up,
                MotionVR_Manager.GetCurrentFactors().Factor_Down);

            // Runs on every value change, including each step of an animated preset.
            SliderGlobal.onValueChanged.AddListener ((x) =>
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Front = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Rear = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Left = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Right = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Up = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Down = x;

                if (motionVR_UIManagers != null)
                {
                    foreach (MotionVR_UIManager uiManager in motionVR_UIManagers)
                    {
                        uiManager.SliderGlobal.value = x;
                    }
                }
            });
        }

        public void LoadAmplitudePreset (float value)
        {
            if (motionVR_UIManagers != null && motionVR_UIManagers.Length > 0)
            {
                motionVR_UIManagers[0].LoadAmplitudePreset (value);
                return;
            }

            // Any running preset animation is stopped first so two animations do not fight over
            // the slider.
            if (C_LoadAmplitudePreset != null)
            {
                StopCoroutine (C_LoadAmplitudePreset);
            }

            C_LoadAmplitudePreset = StartCoroutine (_LoadAmplitudePreset (value));
        }

        private IEnumerator _LoadAmplitudePreset (float value)
        {
            //calcul temps du mouvcement : plus bouge de loin, plus la transition est longue
            float firstValue = SliderGlobal.value;
            // The animation lasts at least 1 s, plus 3 s per unit of change: from 0.2 to 1.0 it
            // takes 2.4 s, and from 0.5 to 0.6 it takes 1 s.
            float duration = Mathf.Max (1, Mathf.Abs (firstValue - value) * 3);
            float time = 0;
            while (time < duration)
            {
                time += Time.deltaTime;
                float t = time / duration;
                SliderGlobal.value = Mathf.Lerp (firstValue, value, t);
                yield return new WaitForEndOfFrame ();
            }

            // Cleared on completion so the next call does not try to stop a finished coroutine.
            C_LoadAmplitudePreset = null;
        }

        private void Translations ()
        {
            // The amplitude label reads "Amplitude" in both languages.
            translation_global = Translation ("Amplitude", "Amplitude");
            translation_info_settingsTitle = Translation ("MotionVR settings", "Paramètres de MotionVR");
        }

        private string Translation (string en, string fr)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                return fr;
            }

            return en;
        }
    }
}
