/*
 * Holds a scene-wide list of named Parameter records behind a static instance, so that any code
 * can read or write a parameter's typed value by its ID. Lookups by ID first fill the static
 * instance with FindObjectOfType if it is still null. They then search the list linearly by
 * parameterID, so with a duplicated ID only the first entry is found. Setters ignore unknown IDs,
 * and the typed getters return 0, false or null for them. DropdownParameter and SliderParameter
 * can be turned into JSON text and read back with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Windows.Forms;
using UnityEngine.UI;

namespace LorreNix.Parameters
{
    /// <summary>
    /// Runs in edit mode as well, so Awake also registers the instance while scenes are being
    /// edited.
    /// </summary>
    [ExecuteInEditMode]
    public class ParametersManager : MonoBehaviour
    {
        /// <summary>
        /// Edited in the Inspector; IDs are compared exactly, with ordinal string equality.
        /// </summary>
        public List<Parameter> parameters = new List<Parameter>();
        /// <summary>
        /// Shared handle behind every static member; set by Awake or filled on demand by the ID
        /// lookups below.
        /// </summary>
        public static ParametersManager instance;

        private void Awake()
        {
            // The first manager to wake up is kept; a later duplicate destroys its own GameObject.
            if (instance == null || instance == this)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            // Makes the manager's object survive scene loads, so the parameter list outlives the
            // scene that created it.
            DontDestroyOnLoad(gameObject);
        }

        public static bool Exists(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }
            return instance.parameters.Find(x => x.parameterID == parameterID) != null;
        }


        /// <summary>
        /// Each SetParameter overload writes only the slot that matches its argument type and
        /// leaves parameterType and the other slots as they are.
        /// </summary>
        public static void SetParameter(string parameterID, int intParameter)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                _parameter.valueInt = intParameter;
            }
        }
        public static void SetParameter(string parameterID, float floatParameter)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                _parameter.valueFloat = floatParameter;
            }
        }
        public static void SetParameter(string parameterID, bool boolParameter)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                _parameter.valueBool = boolParameter;
            }
        }
        public static void SetParameter(string parameterID, string stringParameter)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                _parameter.valueString = stringParameter;
            }
        }
        /// <summary>
        /// Stores the reference itself, so later edits to that SliderParameter object show through
        /// this parameter; SliderBlock depends on this.
        /// </summary>
        public static void SetParameter(string parameterID, SliderParameter sliderParameter)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                _parameter.valueSlider = sliderParameter;
            }
        }
        public static void SetParameter(string parameterID, DropdownParameter dropdownParameter)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                _parameter.valueDropdown = dropdownParameter;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, and does not fill instance first the way the
        /// ID lookups do.
        /// </summary>
        public static List<Parameter> GetParameters()
        {
            return instance.parameters;
        }
        public static Parameter GetParameter(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }
            return instance.parameters.Find(x => x.parameterID == parameterID);
        }
        /// <summary>
        /// Returns the value boxed as object according to T, so callers must cast, for example
        /// (float)GetParameter&lt;float&gt;(id); any T not listed below gives null.
        /// </summary>
        public static object GetParameter<T>(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }

            Parameter _parameter = instance.parameters.Find(x => x.parameterID == parameterID);
            if (typeof(T) == typeof(Parameter))
            {
                return _parameter;
            }
            else if (typeof(T) == typeof(int))
            {
                return _parameter.GetInt();
            }
            else if (typeof(T) == typeof(float))
            {
                return _parameter.GetFloat();
            }
            else if (typeof(T) == typeof(bool))
            {
                return _parameter.GetBool();
            }
            else if (typeof(T) == typeof(string))
            {
                return _parameter.GetString();
            }
            else if (typeof(T) == typeof(int))
            {
                return _parameter.GetInt();
            }
            else if (typeof(T) == typeof(DropdownParameter))
            {
                return _parameter.GetDropdown();
            }
            else if (typeof(T) == typeof(SliderParameter))
            {
                return _parameter.GetSlider();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The typed getters fall back to 0, 0f, false or null for an unknown ID, so a missing
        /// parameter reads the same as one holding that default; Exists tells the two apart.
        /// </summary>
        public static int GetParameter_Int(string parameterID)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                return _parameter.valueInt;
            }
            return 0;
        }
        public static float GetParameter_Float(string parameterID)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                return _parameter.valueFloat;
            }
            return 0f;
        }
        public static bool GetParameter_Bool(string parameterID)
        {
            var _parameter = GetParameter(parameterID);
            // Short-circuits, so an unknown ID reads as false.
            return (_parameter != null && _parameter.valueBool);
        }
        public static string GetParameter_String(string parameterID)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                return _parameter.valueString;
            }
            return null;
        }
        public static SliderParameter GetParameter_Slider(string parameterID)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                return _parameter.valueSlider;
            }
            return null;
        }
        public static DropdownParameter GetParameter_Dropdown(string parameterID)
        {
            var _parameter = GetParameter(parameterID);
            if (_parameter != null)
            {
                return _parameter.valueDropdown;
            }
            return null;
        }
    }

    /// <summary>
    /// One named setting: every value slot is serialized, and parameterType says which slot is
    /// meant, though the accessors below do not check it.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public string parameterID;
        /// <summary>
        /// Display name with one entry per language.
        /// </summary>
        public TranslatedTermList parameterName;
        public ParameterType parameterType;
        public int valueInt;
        public float valueFloat;
        public bool valueBool;
        public string valueString;
        public DropdownParameter valueDropdown;
        public SliderParameter valueSlider;
        /// <summary>
        /// Its integer value is the index into GetSuffixes.
        /// </summary>
        public Suffixe parameterSuffixe;

        public int GetInt()
        {
            return valueInt;
        }
        public void SetInt(int value)
        {
            valueInt = value;
        }

        public float GetFloat()
        {
            return valueFloat;
        }
        public void SetFloat(float value)
        {
            valueFloat = value;
        }

        public bool GetBool()
        {
            return valueBool;
        }
        public void SetBool(bool value)
        {
            valueBool = value;
        }

        public string GetString()
        {
            return valueString;
        }
        public void SetString(string value)
        {
            valueString = value;
        }

        public DropdownParameter GetDropdown()
        {
            return valueDropdown;
        }
        public void SetDropdown(DropdownParameter value)
        {
            valueDropdown = value;
        }

        public SliderParameter GetSlider()
        {
            return valueSlider;
        }
        public void SetSlider(SliderParameter value)
        {
            valueSlider = value;
        }

        public enum ParameterType
        {
            INT,
            FLOAT,
            BOOL,
            STRING,
            DROPDOWN,
            SLIDER
        }

        /// <summary>
        /// Builds a new array on each call; its order must match Suffixe, because the enum's
        /// integer value is used as the index, for example PERCENTAGE = 5 picks the sixth entry,
        /// "%".
        /// </summary>
        public static string[] GetSuffixes()
        {
            return new string[] { " ", "m", "cm", "°", "s", "%", "km∕h", "m∕s", "kg", "UA" };
        }
        public static string GetSuffixe(Suffixe suffixe)
        {
            // An integer at or beyond the array length gives an empty string instead of throwing.
            return ((int)suffixe < GetSuffixes().Length) ? GetSuffixes()[(int)suffixe] : "";
        }
        public string GetSuffixe()
        {
            return ((int)parameterSuffixe < GetSuffixes().Length) ? GetSuffixes()[(int)parameterSuffixe] : "";
        }
        /// <summary>
        /// Member order is the lookup index into GetSuffixes, so reordering or inserting members
        /// changes the unit shown, including for values Unity has already serialized as integers.
        /// </summary>
        public enum Suffixe
        {
            NONE,
            DISTANCE_M,
            DISTANCE_CM,
            AMGLE_DEG,
            TEMPS_S,
            PERCENTAGE,
            VITESSE_KM_H,
            VITESSE_M_S,
            POIDS_KG,
            UNITE_ARBITRAIRE
        }
    }

    [Serializable]
    public class DropdownParameter
    {
        /// <summary>
        /// Index of the selected entry in dropdownElements; it is not range-checked here.
        /// </summary>
        public int value;
        public List<TranslatedTermList> dropdownElements = new List<TranslatedTermList>();

        /// <summary>
        /// Builds one display string per element in the given language; an element without that
        /// language gives an empty string, so the array length always equals the element count.
        /// </summary>
        public string[] GetDropdownOptions(string language)
        {
            string[] list = new string[dropdownElements.Count];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = dropdownElements[i].GetTranslation(language);
            }
            return list;
        }
        public string ToSerialiezedObject()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        public static string ToSerialiezedObject(DropdownParameter dropdownParameter)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(dropdownParameter);
        }
        /// <summary>
        /// A parse failure is swallowed and returned as null, so callers must null-check the
        /// result.
        /// </summary>
        public static DropdownParameter FromSerialiezedObject(string str)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<DropdownParameter>(str);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Slider range and current value in display units; when wholeNumbers is set, SliderBlock
    /// divides by coefficient to get the integer positions of the UI slider.
    /// </summary>
    [Serializable]
    public class SliderParameter
    {
        public float minValue;
        /// <summary>
        /// The defaults give a range from 0 to 1.
        /// </summary>
        public float maxValue = 1;
        public float value;
        /// <summary>
        /// Scale between slider steps and display units, for example range 0 to 100 with
        /// coefficient 10 and wholeNumbers gives a UI slider from 0 to 10, where position 3 means
        /// 30.
        /// </summary>
        public float coefficient = 1;
        public bool wholeNumbers;
        public string ToSerialiezedObject()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        public static string ToSerialiezedObject(SliderParameter sliderParameter)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(sliderParameter);
        }
        public static SliderParameter FromSerialiezedObject(string str)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<SliderParameter>(str);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    [Serializable]
    public class TranslatedTermList
    {
        public List<TranslatedTerm> translatedTerms = new List<TranslatedTerm>();
        /// <summary>
        /// Returns the translation of the first term whose language matches exactly, or an empty
        /// string when none does.
        /// </summary>
        public string GetTranslation(string language)
        {
            TranslatedTerm tr = translatedTerms.Find(x => x.language == language);
            if (tr != null)
            {
                return tr.translation;
            }
            return "";
        }
    }
    [Serializable]
    public class TranslatedTerm
    {
        public string language;
        public string translation;
    }
}
