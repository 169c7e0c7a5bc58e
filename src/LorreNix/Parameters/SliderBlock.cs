/*
 * Binds a Unity UI Slider and Text label to a SliderParameter, which can be taken from the
 * ParametersManager entry named parameterName. Each frame, Update pushes the parameter's range and
 * value onto the slider, writes the parameter back to the manager, and raises OnValueChanged and
 * refreshes the label when the value differs from the last one seen. SetSliderValue carries slider
 * positions into the parameter, scaling by coefficient for whole-number sliders. SetValue sets a
 * value from code: blockEventEmission keeps SetSliderValue silent while the slider is moved, and
 * SetValue then raises the event once itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.Parameters
{
    /// <summary>
    /// Runs in edit mode too, so Update keeps the slider and label in step with sliderParameter
    /// while the scene is being edited.
    /// </summary>
    [ExecuteInEditMode]
    public class SliderBlock : MonoBehaviour
    {
        //------------SETTINGS
        [HideInInspector]
        public bool controlledByParameterManager;
        /// <summary>
        /// ID looked up in ParametersManager when controlledByParameterManager is set.
        /// </summary>
        [HideInInspector]
        public string parameterName = "";
        /// <summary>
        /// When bound to the manager, Start replaces this with the object stored in the Parameter,
        /// so edits here change the shared parameter directly.
        /// </summary>
        public SliderParameter sliderParameter;
        public Parameter.Suffixe suffixe;
        /// <summary>
        /// Appended right after the enum suffix with no separator.
        /// </summary>
        public string CustomSuffixe;
        public Slider Slider_AttachedSlider;
        public Text Text_AttachedText;
        /// <summary>
        /// Numeric format string passed to float.ToString, for example "0.0" shows 3.14159 as 3.1.
        /// </summary>
        public string format;
        [Serializable]
        public class UnityEventFloat : UnityEngine.Events.UnityEvent<float>
        {
        }
        public UnityEventFloat OnValueChanged;

        //----------VAR LOCALES
        float last_sliderValue = -1000f;
        float last_paramValue = -1000f;
        /// <summary>
        /// True only inside SetValue, so that SetSliderValue raises no event while the slider is
        /// moved from code.
        /// </summary>
        bool blockEventEmission = false;

        //ON START
        private void Start()
        {
            // When bound, the shared SliderParameter and the suffix come from the manager entry;
            // otherwise the Inspector values stay.
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                sliderParameter = ParametersManager.GetParameter(parameterName).GetSlider();
                suffixe = ParametersManager.GetParameter(parameterName).parameterSuffixe;
            }
            // A starting point below minValue normally makes the first Update treat the current
            // value as a change, for example minValue 0 gives -1, so OnValueChanged fires with the
            // initial value.
            last_sliderValue = sliderParameter.minValue - 1;
            last_paramValue = sliderParameter.minValue - 1;
            // Calls Update directly, so the slider bounds, value and listeners are set up before
            // the first frame.
            Update();
            Text_AttachedText.text = GetText();
        }
        /// <summary>
        /// Sets an initial value without raising OnValueChanged and records it as already seen, so
        /// the next Update does not report it either.
        /// </summary>
        public void SendStartValue(float value)
        {
            sliderParameter.value = value;
            // With wholeNumbers the slider works in steps of coefficient, for example value 30
            // with coefficient 10 puts it at position 3.
            Slider_AttachedSlider.value = sliderParameter.wholeNumbers ? value / sliderParameter.coefficient : value;
            last_paramValue = sliderParameter.value;
            last_sliderValue = sliderParameter.value;
            Text_AttachedText.text = GetText();
        }

        //FONCTION UPDATE
        private void Update()
        {
            // Picks up changes made directly on sliderParameter, such as through the shared
            // manager parameter or SetPercentage, and reports each one once.
            if (last_sliderValue != sliderParameter.value)
            {
                last_sliderValue = sliderParameter.value;
                OnValueChanged.Invoke(sliderParameter.value);
                Text_AttachedText.text = GetText();
            }
            // Reapplied every frame, so changes to the range, coefficient or wholeNumbers take
            // effect without a separate setup call.
            Slider_AttachedSlider.wholeNumbers = sliderParameter.wholeNumbers;
            Slider_AttachedSlider.minValue = sliderParameter.wholeNumbers ? sliderParameter.minValue / sliderParameter.coefficient : sliderParameter.minValue;
            Slider_AttachedSlider.maxValue = sliderParameter.wholeNumbers ? sliderParameter.maxValue / sliderParameter.coefficient : sliderParameter.maxValue;
            Slider_AttachedSlider.value = sliderParameter.wholeNumbers ? sliderParameter.value / sliderParameter.coefficient : sliderParameter.value;
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                // Writes this block's SliderParameter reference back into the manager entry each
                // frame, so the entry keeps pointing at the object this block edits.
                ParametersManager.SetParameter(parameterName, sliderParameter);
            }
        }


        //FONCTIONS INTERNES
        public void SetSliderValue(float value)
        {
            // Converts a slider position into parameter units, for example position 3 with
            // coefficient 10 and wholeNumbers gives 30; without wholeNumbers the position is used
            // as it is.
            float v = value * (sliderParameter.wholeNumbers ? sliderParameter.coefficient : 1);
            // A repeated call with the same position does nothing, so it raises no duplicate event
            // and does not refresh the label.
            if (sliderParameter.value != v)
            {
                // Recording the value as seen keeps the next Update from reporting the same change
                // again.
                last_sliderValue = v;
                sliderParameter.value = v;
                if (!blockEventEmission)
                {
                    OnValueChanged.Invoke(sliderParameter.value);
                }
                Text_AttachedText.text = GetText();
            }
        }
        public string GetText()
        {
            // Label is the formatted value, a space, the enum suffix, then CustomSuffixe, for
            // example 12.5 with format "0.0" and PERCENTAGE gives "12.5 %".
            return GetValue().ToString(format) + " " + Parameter.GetSuffixe(suffixe) + CustomSuffixe;
        }
        public float GetValue()
        {
            return sliderParameter.value;
        }
        public float GetMinValue()
        {
            return sliderParameter.minValue;
        }
        public float GetMaxValue()
        {
            return sliderParameter.maxValue;
        }

        /// <summary>
        /// These read the stored numbers as percentages and return them as fractions, for example a
        /// maxValue of 100 gives 1.
        /// </summary>
        public float GetMinPercentageValue()
        {
            return sliderParameter.minValue / 100;
        }
        public float GetMaxPercentageValue()
        {
            return sliderParameter.maxValue / 100;
        }
        public float GetPercentage()
        {
            return sliderParameter.value / 100f;
        }

        public void SetValue(float value)
        {
            // Bounds are set first, so the new position is not clamped by an old slider range.
            Slider_AttachedSlider.minValue = sliderParameter.wholeNumbers ? sliderParameter.minValue / sliderParameter.coefficient : sliderParameter.minValue;
            Slider_AttachedSlider.maxValue = sliderParameter.wholeNumbers ? sliderParameter.maxValue / sliderParameter.coefficient : sliderParameter.maxValue;
            blockEventEmission = true;
            sliderParameter.value = value;
            Slider_AttachedSlider.value = sliderParameter.wholeNumbers ? value / sliderParameter.coefficient : value;
            last_paramValue = sliderParameter.value;
            last_sliderValue = sliderParameter.value;
            blockEventEmission = false;
            OnValueChanged.Invoke(sliderParameter.value);
            Text_AttachedText.text = GetText();
        }

        /// <summary>
        /// Range setters change only the parameter; the UI slider picks up the new range on the
        /// next Update.
        /// </summary>
        public void SetMinValue(float value)
        {
            sliderParameter.minValue = value;
        }
        public void SetMaxValue(float value)
        {
            sliderParameter.maxValue = value;
        }

        /// <summary>
        /// Inverse of the percentage getters: 0.5 is stored as 50.
        /// </summary>
        public void SetMinPercentageValue(float value)
        {
            sliderParameter.minValue = 100f * value;
        }
        public void SetMaxPercentageValue(float value)
        {
            sliderParameter.maxValue = 100f * value;
        }

        public void SetPercentage(float value)
        {
            // Writes the value directly, so OnValueChanged fires from the next Update rather than
            // here.
            sliderParameter.value = 100f * value;
        }
    }
}
