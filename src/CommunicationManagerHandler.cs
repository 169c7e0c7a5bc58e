/*
 * Moves parameter values between the Unity UI components of the configured communication modules
 * and one shared, static CommunicationManager, and writes or reads them as Input.json and
 * Output.json in the folder above the application's data path. Start creates that shared instance
 * once and loads Input.json if it exists. RefreshInputFile and RefreshOutputFile read the current
 * UI values through _RefreshDataFromLocalSettings and then serialize them, while
 * ImportInputValuesToModule pushes the values from the loaded input settings back into the UI. The
 * refresh and import paths act only while a gp.lock file sits beside those JSON files, and in both
 * directions a parameter is matched by its "French" name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Globalization;

public class CommunicationManagerHandler : MonoBehaviour
{
    /// <summary>
    /// Modules searched by Name, where the part of SelectedModule before the first ';' picks one;
    /// Start creates an empty list when none is assigned.
    /// </summary>
    public List<CommunicationModule> CommunicationModules;
    /// <summary>
    /// Optional source of a suffix for SelectedModule, taken from the toggles under its first panel
    /// or from its first dropdown.
    /// </summary>
    public ModuleSettingsChecker ModuleSettingsChecker;

    /// <summary>
    /// Shared by every handler and created only by the first Start that finds it null, so the
    /// refresh and import methods depend on Start having run.
    /// </summary>
    public static CommunicationManager CommunicationManagerInstance { get; private set; }

    /// <summary>
    /// Rebuilds the parameter dictionary of the given settings from the current state of the
    /// selected module's UI. With refreshSelectedModuleName true, SelectedModule is also rewritten
    /// as the module name plus an optional ";suffix" from ModuleSettingsChecker.
    /// </summary>
    void _RefreshDataFromLocalSettings(CommunicationSettings settings, bool refreshSelectedModuleName = true)
    {
        if (this.CommunicationModules == null || settings == null) return;

        // Only the module name before the first ';' is kept, e.g. "ModuleA;2" gives "ModuleA"; a
        // string with no ';' is used whole.
        string selectedModule = settings.SelectedModule.Split(new[] { ';' })[0];

        CommunicationModule targetModule = this.CommunicationModules.Find(x => x.Name == selectedModule);
        // When no module has that name, the first module in the list is used instead, e.g. "Old;1"
        // with modules [A, B] selects A.
        if (targetModule == null && this.CommunicationModules != null && this.CommunicationModules.Count > 0)
        {
            selectedModule = this.CommunicationModules[0].Name;
            targetModule = this.CommunicationModules.Find(x => x.Name == selectedModule);
            if (targetModule == null) return;
        }
        if (targetModule == null) return;

        if (refreshSelectedModuleName)
        {
            // Each toggle that is on overwrites the suffix, so the last one that is on in child
            // order wins, giving for example ";Left".
            string index_pose = "";
            if(ModuleSettingsChecker != null)
            {
                if(ModuleSettingsChecker.panels.Length != 0)
                    foreach (Transform child in ModuleSettingsChecker.panels[0].transform)
                    {
                        Debug.Log(child.name + " " + (child.GetComponent<Toggle>() != null && child.GetComponent<Toggle>().isOn));
                        if(child.GetComponent<Toggle>() != null)
                            if (child.GetComponent<Toggle>().isOn)
                                index_pose = ";" + child.gameObject.name;
                    }
                // Runs after the toggle loop, so when a dropdown exists its index, e.g. ";2",
                // replaces any toggle suffix.
                if (ModuleSettingsChecker.dropdowns.Length != 0)
                {
                    index_pose = ";" + ModuleSettingsChecker.dropdowns[0].GetComponent<Dropdown>().value;
                }
            }
            // Module "A" with suffix ";Left" becomes "A;Left"; with no suffix it stays "A".
            settings.SelectedModule = (selectedModule != null ? selectedModule.Clone() as string : "") + index_pose;
        }
        // Cleared first so entries from an earlier module or an earlier refresh do not remain in
        // the settings.
        settings.Settings.SessionParametersManager.ParameterManager.Parameters.Clear();
        SessionParametersManager sessionParametersManager = settings.Settings.SessionParametersManager;
        foreach(KeyValuePair<string, CommunicationParameter> kv in targetModule.Parameters)
        {
            CommunicationParameter parameter = kv.Value;
            if (parameter == null) continue;

            // A separate language-to-name dictionary is built so the new AParameter does not hold
            // the module's own Name dictionary.
            DictionaryStringString newName = new DictionaryStringString();
            if (parameter != null)
                foreach (KeyValuePair<string, string> kv2 in parameter.Name)
                    newName.Add(kv2.Key.Clone() as string, kv2.Value.Clone() as string);

            //Add all values from names/lang in the manager
            if (parameter.Name.ContainsKey("French"))
            {
                // Entries are keyed by the French name, so two module parameters with the same
                // French name leave only the later one; parameters without a French name are
                // skipped along with their values.
                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]] = new AParameter(newName,null, kv.Value.Visibility, kv.Value.ParamType, kv.Value.Suffix, kv.Value.Prefix, kv.Value.IsDirector);
            }
            else continue;
                
            // Content is filled according to StatusType: UI values are read from components, while
            // MONOBEHAVIOUR parameters call a method on a script.
            switch (parameter.StatusType)
            {
                case ParameterStatusType.UI_COMPONENT:
                    switch (parameter.UIType)
                    {
                        // UIComponents is indexed by type: 0 input field, 1 text, 2 dropdown, 3
                        // toggle, 4 switch, 5 slider; the cast gives null when the slot holds some
                        // other type, and the case then leaves Content unset.
                        case ParameterUIComponentType.INPUTFIELD:
                            InputField inputField = parameter.UIComponents[0] as InputField;
                            if (inputField != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                            {
                                // An empty "Note de confort" field removes that entry entirely, so
                                // it is absent from the settings rather than stored as an empty
                                // string.
                                if (inputField.text == "" && kv.Value.Name["French"] == "Note de confort")
                                    sessionParametersManager.ParameterManager.Parameters.Remove("Note de confort");
                                else
                                    sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = inputField.text;
                            }
                            break;

                        case ParameterUIComponentType.TEXT:
                            Text text = parameter.UIComponents[1] as Text;
                            if (text != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = text.text;
                            break;

                        case ParameterUIComponentType.DROPDOWN:
                            Dropdown dropdown = parameter.UIComponents[2] as Dropdown;
                            if (dropdown != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                            {
                                List<string> dropdownOptions = new List<string>();
                                for(int i = 0; i < dropdown.options.Count; ++i)
                                {
                                    dropdownOptions.Add(dropdown.options[i].text);
                                }
                                // Both the selected index and every option text are stored; the
                                // import path later restores only the index.
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = new DropdownInfo(dropdown.value, dropdownOptions);
                            }
                            break;
                        
                        case ParameterUIComponentType.TOGGLE:
                            Toggle toggle = parameter.UIComponents[3] as Toggle;
                            if (toggle != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = toggle.isOn;
                            break;

                        case ParameterUIComponentType.SWITCH:
                            Switch paramSwitch = parameter.UIComponents[4] as Switch;
                            if (paramSwitch != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = paramSwitch.isOn;
                            break;

                        case ParameterUIComponentType.SLIDER:
                            Slider slider = parameter.UIComponents[5] as Slider;
                            if (slider != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = new SliderInfo(slider.minValue, slider.maxValue, slider.value, slider.wholeNumbers);
                            break;

                        case ParameterUIComponentType.SLIDERBLOCK_Value:
                            // Slider blocks come from Special rather than from UIComponents, and
                            // their range comes from the block's own getters.
                            SliderBlock sliderBlockValue = parameter.Special;
                            if (sliderBlockValue != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = new SliderInfo(sliderBlockValue.GetMinValue(), sliderBlockValue.GetMaxValue(), sliderBlockValue.GetValue(), sliderBlockValue.Slider_AttachedSlider.wholeNumbers);
                            break;

                        case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                            SliderBlock sliderBlockPct = parameter.Special;
                            if (sliderBlockPct != null && sessionParametersManager.ParameterManager.Parameters.ContainsKey(kv.Value.Name["French"]))
                                sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = new SliderInfo(sliderBlockPct.GetMinPercentageValue(), sliderBlockPct.GetMaxPercentageValue(), sliderBlockPct.GetPercentage(), sliderBlockPct.Slider_AttachedSlider.wholeNumbers);
                            else
                                Debug.LogError("Can't create "+kv.Value.Name["French"] + " : null = " + (sliderBlockPct == null));
                            break;

                        default:
                            break;
                    }
                    break;

                case ParameterStatusType.MONOBEHAVIOUR:
                    // This uses Unity's object truth test, so a missing or destroyed script
                    // reference skips the parameter.
                    if (parameter.ScriptReference)
                    {
                        // Looks for a public instance method named ExportMethodName returning
                        // object; its return value becomes Content unchanged.
                        MethodInfo exportMethod = GetMethodInfoFromName(parameter.ScriptReference, parameter.ExportMethodName, typeof(object), null, BindingFlags.Public | BindingFlags.Instance);
                        if (exportMethod != null)
                        {
                            object returnValue = exportMethod.Invoke(parameter.ScriptReference, new object[] { });
                            sessionParametersManager.ParameterManager.Parameters[kv.Value.Name["French"]].Content = returnValue;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Rebuilds InputSettings from the UI, including the rewritten SelectedModule, and writes it to
    /// Input.json.
    /// </summary>
    public void RefreshInputFile()
    {
        if (System.IO.File.Exists(Application.dataPath + "/../gp.lock"))
        {
            _RefreshDataFromLocalSettings(CommunicationManagerInstance.InputSettings);
            CommunicationManagerInstance.SerializeInputSettings(Application.dataPath + "/../Input.json");
        }
    }
    /// <summary>
    /// Reloads InputSettings from Input.json, then builds new OutputSettings that copy the module
    /// and patient selection and fills them from the UI. SelectedModule is left as copied, and the
    /// result is written to Output.json.
    /// </summary>
    public void RefreshOutputFile()
    {
        if (System.IO.File.Exists(Application.dataPath + "/../gp.lock"))
        {
            CommunicationManagerInstance.InputSettings = CommunicationManager.ImportClass(Application.dataPath + "/../Input.json", typeof(CommunicationSettings), false) as CommunicationSettings;

            CommunicationManagerInstance.OutputSettings = new CommunicationSettings();
            // A null selection is copied as an empty string; with an empty string no module name
            // matches, so the first module is used.
            CommunicationManagerInstance.OutputSettings.SelectedModule = CommunicationManagerInstance.InputSettings.SelectedModule != null ? CommunicationManagerInstance.InputSettings.SelectedModule.Clone() as string : "";
            CommunicationManagerInstance.OutputSettings.SelectedPatient = CommunicationManagerInstance.InputSettings.SelectedPatient != null ? CommunicationManagerInstance.InputSettings.SelectedPatient.Clone() as string : "";

            _RefreshDataFromLocalSettings(CommunicationManagerInstance.OutputSettings, false);
            CommunicationManagerInstance.SerializeOutputSettings(Application.dataPath + "/../Output.json");
        }
    }

    public MethodInfo GetMethodInfoFromName(MonoBehaviour scriptReference, string methodName, Type returnType, Type[] paramTypes, BindingFlags flags)
    {
        // Returns the first method with that name among those GetMethods yields for the given
        // return type, parameter types and flags, or null when none matches.
        return scriptReference.GetMethods(returnType, paramTypes, flags).Find(x => x.Name == methodName);
    }
    /// <summary>
    /// Reverse of the refresh path: copies each value in the loaded InputSettings into the matching
    /// UI component or script of the selected module.
    /// </summary>
    public void ImportInputValuesToModule()
    {
        if (!System.IO.File.Exists(Application.dataPath + "/../gp.lock") || this.CommunicationModules == null) return;
        if (CommunicationManagerInstance == null || CommunicationManagerInstance.InputSettings == null) return;

        CommunicationModule targetModule = null;
        for (int i = 0; i < this.CommunicationModules.Count; i++)
        {
            Debug.Log(this.CommunicationModules[i].Name + " X " + CommunicationManagerInstance.InputSettings.SelectedModule);
            // Only the name before the first ';' is compared, and the first module whose Name
            // matches is taken.
            if (this.CommunicationModules[i].Name == CommunicationManagerInstance.InputSettings.SelectedModule.Split(new[] { ';' })[0]) { targetModule = this.CommunicationModules[i]; break; }
        }
        if (targetModule == null) return;

        Debug.Log("Import values");
        // Each input parameter is checked against each module parameter, so one input value
        // reaches every module parameter that shares its French name.
        foreach (KeyValuePair<string, AParameter> parameter in CommunicationManagerInstance.InputSettings.Settings.SessionParametersManager.ParameterManager.Parameters)
        {
            foreach (KeyValuePair<string,CommunicationParameter> module_parameters in targetModule.Parameters)
            {
                if (module_parameters.Value == null || !module_parameters.Value.Name.ContainsKey("French") || module_parameters.Value.Name["French"] != parameter.Value.Name["French"])
                    continue;
                
                Debug.Log(parameter.Key + " " + parameter.Value.Content);
                CommunicationParameter cp = module_parameters.Value;
                if (cp == null)
                    continue;

                switch (cp.StatusType)
                {
                    case ParameterStatusType.UI_COMPONENT:
                        switch (cp.UIType)
                        {
                            case ParameterUIComponentType.INPUTFIELD:
                                InputField inputField = cp.UIComponents[0] as InputField;
                                if (inputField != null)
                                    inputField.text = (parameter.Value.Content is string ? parameter.Value.Content as string : inputField.text);
                                break;

                            case ParameterUIComponentType.TEXT:
                                Text text = cp.UIComponents[1] as Text;
                                if (text != null)
                                    text.text = (parameter.Value.Content is string ? parameter.Value.Content as string : text.text);
                                break;

                            case ParameterUIComponentType.DROPDOWN:
                                Dropdown dropdown = cp.UIComponents[2] as Dropdown;
                                // Structured content appears here as a JObject and is converted
                                // back to DropdownInfo; only IndexSelected is applied.
                                JObject dropdownInfoObject = parameter.Value.Content as JObject;
                                if (dropdownInfoObject != null)
                                {
                                    DropdownInfo dropdownInfo = dropdownInfoObject.ToObject<DropdownInfo>();
                                    if (dropdownInfo != null && dropdown)
                                        dropdown.value = dropdownInfo.IndexSelected;
                                }
                                break;
                            case ParameterUIComponentType.TOGGLE:
                                Toggle toggle = cp.UIComponents[3] as Toggle;
                                if (toggle != null)
                                    toggle.isOn = (parameter.Value.Content is bool ? (bool)parameter.Value.Content : toggle.isOn);
                                break;

                            case ParameterUIComponentType.SWITCH:
                                Switch paramSwitch = cp.UIComponents[4] as Switch;
                                if (paramSwitch != null)
                                    paramSwitch.isOn = (parameter.Value.Content is bool ? (bool)parameter.Value.Content : paramSwitch.isOn);
                                break;

                            case ParameterUIComponentType.SLIDER:
                                Slider slider = cp.UIComponents[5] as Slider;
                                JObject sliderInfoObject = parameter.Value.Content as JObject;
                                if (sliderInfoObject != null)
                                {
                                    SliderInfo sliderInfo = sliderInfoObject.ToObject<SliderInfo>();
                                    if (sliderInfo != null && slider)
                                    {
                                        // The stored value is placed by its fraction of the stored
                                        // range and then mapped onto the slider's own range, e.g.
                                        // begin 0, end 10, default 5 gives normalizedValue 0.5.
                                        slider.normalizedValue = (sliderInfo.DefaultValue - sliderInfo.BeginValue) / (sliderInfo.EndValue - sliderInfo.BeginValue);
                                        slider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Plain content is parsed as invariant-culture text, so
                                        // "2.5" gives 2.5 and content that is not a string gives
                                        // 0; any exception leaves the slider as it was.
                                        slider.value = (parameter.Value.Content is string ? float.Parse(parameter.Value.Content as string, CultureInfo.InvariantCulture) : 0);
                                    }
                                    catch { }
                                }
                                break;

                            case ParameterUIComponentType.SLIDERBLOCK_Value:
                                SliderBlock sliderBlockValue = cp.Special;
                                JObject sliderBlockValueInfoObject = parameter.Value.Content as JObject;
                                if (sliderBlockValueInfoObject != null)
                                {
                                    SliderInfo sliderInfo = sliderBlockValueInfoObject.ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderBlockValue)
                                    {
                                        // The block's range is taken from its own getters, not
                                        // from the stored SliderInfo bounds, before the value is
                                        // set.
                                        sliderBlockValue.Slider_AttachedSlider.minValue = sliderBlockValue.GetMinValue();
                                        sliderBlockValue.Slider_AttachedSlider.maxValue = sliderBlockValue.GetMaxValue();
                                        Debug.Log(sliderBlockValue.name + " :" + sliderBlockValue.Slider_AttachedSlider.minValue + "--/" + sliderBlockValue.Slider_AttachedSlider.maxValue);
                                        Debug.Log(parameter.Key);
                                        // Content that holds "IndexSelected" is read as
                                        // DropdownInfo instead: the selected option text, with "°"
                                        // removed, is parsed as the value, e.g. options
                                        // ["10°","20°"] with index 1 gives 20.
                                        if (!parameter.Value.Content.ToString().Contains("IndexSelected"))
                                            sliderBlockValue.SetValue(sliderInfo.DefaultValue);
                                        else
                                            sliderBlockValue.SetValue(float.Parse((parameter.Value.Content as JObject).ToObject<DropdownInfo>().Options[(parameter.Value.Content as JObject).ToObject<DropdownInfo>().IndexSelected].Replace("°",""), CultureInfo.InvariantCulture));

                                        sliderBlockValue.Slider_AttachedSlider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        sliderBlockValue.Slider_AttachedSlider.minValue = sliderBlockValue.GetMinValue();
                                        sliderBlockValue.Slider_AttachedSlider.maxValue = sliderBlockValue.GetMaxValue();
                                        Debug.Log(sliderBlockValue.name + " :" + sliderBlockValue.Slider_AttachedSlider.minValue + "--/" + sliderBlockValue.Slider_AttachedSlider.maxValue);
                                        // A string is parsed with the invariant culture and
                                        // anything else sets 0; any exception is caught, and the
                                        // catch also covers the parse in the log line below.
                                        sliderBlockValue.SetValue(parameter.Value.Content is string ? float.Parse(parameter.Value.Content as string, CultureInfo.InvariantCulture) : 0);
                                        // For content that is not a string this second parse
                                        // throws after SetValue has already run, so the value set
                                        // above stays in place.
                                        Debug.Log("Value of slider block" + sliderBlockValue.name + " :" + float.Parse(parameter.Value.Content as string, CultureInfo.InvariantCulture) + " -> " + sliderBlockValue.GetValue());
                                    }
                                    catch { }
                                }
                                break;

                            case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                                SliderBlock sliderBlockPct = cp.Special;
                                JObject sliderBlockPctInfoObject = parameter.Value.Content as JObject;
                                if (sliderBlockPctInfoObject != null)
                                {
                                    SliderInfo sliderInfo = sliderBlockPctInfoObject.ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderBlockPct)
                                    {
                                        // Bounds are applied from the stored info before the
                                        // percentage, then the whole-number flag; content that is
                                        // not a JObject leaves the block unchanged.
                                        sliderBlockPct.SetMinPercentageValue(sliderInfo.BeginValue);
                                        sliderBlockPct.SetMaxPercentageValue(sliderInfo.EndValue);
                                        sliderBlockPct.SetPercentage(sliderInfo.DefaultValue);
                                        sliderBlockPct.Slider_AttachedSlider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                        break;

                    case ParameterStatusType.MONOBEHAVIOUR:

                        if (cp.ScriptReference != null)
                        {
                            // Looks for a public instance method named ImportMethodName that
                            // returns void and takes one object; Content is passed as is, which
                            // may be a JObject.
                            MethodInfo importMethod = GetMethodInfoFromName(cp.ScriptReference, cp.ImportMethodName, typeof(void), new Type[] { typeof(object) }, BindingFlags.Public | BindingFlags.Instance);
                            if (importMethod != null)
                            {
                                importMethod.Invoke(cp.ScriptReference, new[] { parameter.Value.Content });
                            }
                        }

                        break;

                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Appends without checking names; lookups by Name use the first match, so a later module with
    /// the same name is never selected.
    /// </summary>
    public void AddCommunicationModule(CommunicationModule module)
    {
        this.CommunicationModules.Add(module);
    }

    /// <summary>
    /// Ensures the module list exists, and on the first handler only creates the shared instance
    /// with DebugMode on and loads Input.json when that file exists.
    /// </summary>
    void Start ()
    {
        if (this.CommunicationModules == null)
            this.CommunicationModules = new List<CommunicationModule>();
        if (CommunicationManagerInstance == null)
        {
            CommunicationManagerInstance = CommunicationManager.CreateInstance();
            CommunicationManagerInstance.DebugMode = true;
            if (File.Exists(Application.dataPath + "/../Input.json"))
                CommunicationManagerInstance.DeserializeInputSettings(CommunicationManager.ReadDataFromFile(Application.dataPath + "/../Input.json"));
        }
    }
}
