/*
 * Holds a named module of communication parameters keyed by string, and the parameters themselves.
 * Each parameter records where its value lives (a UI component, or a MonoBehaviour's import and
 * export methods), along with a name dictionary, display prefix and suffix, order and visibility.
 * Both types copy through a copy constructor that Clone calls. A parameter's identity is only its
 * Id, a GUID made in every constructor, so equality and hashing ignore all other fields and every
 * parameter copy gets a new identity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LorreNix.Parameters;
using Newtonsoft.Json.Linq;
using System.Linq;

[Serializable]
public class CommunicationModule
{
    public string Name;
    public DictionaryStringCommunicationParameter Parameters;

    public CommunicationModule()
    {
        Name = "";
        Parameters = new DictionaryStringCommunicationParameter();
    }

    public CommunicationModule(string name, DictionaryStringCommunicationParameter parameters = null)
    {
        Name = name != null ? name.Clone() as string : "";
        Parameters = new DictionaryStringCommunicationParameter();
        // A fresh dictionary is filled entry by entry, and each value goes to Add as given,
        // without calling Clone on it.
        if (parameters != null)
            foreach (KeyValuePair<string, CommunicationParameter> kv in parameters)
                Parameters.Add(kv.Key, kv.Value);
    }

    public CommunicationModule(CommunicationModule other)
    {
        Name = other.Name != null ? other.Name.Clone() as string : "";
        Parameters = new DictionaryStringCommunicationParameter();
        // Unlike CommunicationParameter.Clone, nothing here builds new parameters, so copying a
        // module makes no new parameter Ids.
        if (other.Parameters != null)
            foreach (KeyValuePair<string, CommunicationParameter> kv in other.Parameters)
                Parameters.Add(kv.Key, kv.Value);
    }

    public CommunicationModule Clone()
    {
        return new CommunicationModule(this);
    }
}

[Serializable]
public class CommunicationParameter
{
    public string Id;
    public DictionaryStringString Name;
    public ParameterStatusType StatusType;
    public ParameterUIComponentType UIType;
    public string FSMStringName;
    public MonoBehaviour ScriptReference;
    public string ImportMethodName;
    public string ExportMethodName;
    /// <summary>
    /// Holds one slot per ParameterUIComponentType value, indexed by that value, and the
    /// constructors pad it with nulls up to the enum's largest value.
    /// </summary>
    public List<UnityEngine.Object> UIComponents;
    public SliderBlock Special;
    public bool Visibility;
    public AParameter.Type ParamType;
    public string Prefix;
    public string Suffix;
    public bool IsDirector;
    public int Order;

    public CommunicationParameter()
    {
        // ToString("N") writes the GUID as 32 hex digits without hyphens, and this Id is all that
        // Equals and GetHashCode look at.
        Id = System.Guid.NewGuid().ToString("N");
        Name = new DictionaryStringString();
        StatusType = ParameterStatusType.UI_COMPONENT;
        UIType = ParameterUIComponentType.INPUTFIELD;
        FSMStringName = "";
        ScriptReference = null;
        ImportMethodName = null;
        ExportMethodName = null;
        UIComponents = new List<UnityEngine.Object>();
        this.Special = null;
        this.Visibility = true;
        this.ParamType = AParameter.Type.NONE;
        Prefix = "";
        Suffix = "";
        this.IsDirector = false;
        this.Order = 100;

        //Initialize all components list
        int max = Enum.GetValues(typeof(ParameterUIComponentType)).Cast<int>().Max();
        // The enum's values run from 0 to 7, so max is 7 and the list starts with 8 null slots,
        // from INPUTFIELD at 0 to SLIDERBLOCK_Percentage at 7.
        for (int i = 0; i <= max; i++)
            UIComponents.Add(null);
    }

    public CommunicationParameter(DictionaryStringString name, ParameterStatusType statusType = ParameterStatusType.UI_COMPONENT, ParameterUIComponentType uiType = ParameterUIComponentType.INPUTFIELD, string fsmStringName = "", MonoBehaviour scriptReference = null, string importMethodName = "", string exportMethodName = "", List<UnityEngine.Object> uiComponents = null, SliderBlock special = null, bool visibility = true, AParameter.Type paramType = AParameter.Type.NONE, string prefix = "", string suffix = "", bool isDirector = false, int order = 100)
    {
        Id = System.Guid.NewGuid().ToString("N");
        Name = new DictionaryStringString();
        if (name != null)
            foreach (KeyValuePair<string, string> kv in name)
                Name.Add(kv.Key.Clone() as string, kv.Value.Clone() as string);
        StatusType = statusType;
        UIType = uiType;
        FSMStringName = fsmStringName != null ? fsmStringName.Clone() as string : "";
        ScriptReference = scriptReference;
        ImportMethodName = importMethodName != null ? importMethodName.Clone() as string : "";
        ExportMethodName = exportMethodName != null ? exportMethodName.Clone() as string : "";
        // The list itself is copied, so later changes to the caller's list do not reach this one,
        // while the UnityEngine.Object references in it are shared.
        UIComponents = uiComponents != null ? new List<UnityEngine.Object>(uiComponents) : new List<UnityEngine.Object>();
        this.Special = special;
        this.Visibility = visibility;
        this.ParamType = paramType;
        Prefix = prefix != null ? prefix.Clone() as string : "";
        Suffix = suffix != null ? suffix.Clone() as string : "";
        this.IsDirector = isDirector;
        this.Order = order;

        //Initialize all components list
        int max = Enum.GetValues(typeof(ParameterUIComponentType)).Cast<int>().Max();
        // Padding starts from the current count: a list of 3 grows to 8 with 5 nulls appended,
        // while a list already holding 8 or more is left as it is.
        for (int i = UIComponents.Count; i <= max; i++)
            UIComponents.Add(null);
    }

    public CommunicationParameter(CommunicationParameter other)
    {
        // A copy gets a new Id rather than other.Id, so Clone() returns a parameter that is
        // neither == nor Equals to its source.
        Id = System.Guid.NewGuid().ToString("N");
        Name = new DictionaryStringString();
        if (other.Name != null)
            foreach (KeyValuePair<string, string> kv in other.Name)
                Name.Add(kv.Key.Clone() as string, kv.Value.Clone() as string);
        StatusType = other.StatusType;
        UIType = other.UIType;
        FSMStringName = other.FSMStringName != null ? other.FSMStringName.Clone() as string : "";
        ScriptReference = other.ScriptReference;
        ImportMethodName = other.ImportMethodName != null ? other.ImportMethodName.Clone() as string : "";
        ExportMethodName = other.ExportMethodName != null ? other.ExportMethodName.Clone() as string : "";
        UIComponents = other.UIComponents != null ? new List<UnityEngine.Object>(other.UIComponents) : new List<UnityEngine.Object>();
        this.Special = other.Special;
        this.Visibility = other.Visibility;
        this.ParamType = other.ParamType;
        Prefix = other.Prefix != null ? other.Prefix.Clone() as string : "";
        Suffix = other.Suffix != null ? other.Suffix.Clone() as string : "";
        this.IsDirector = other.IsDirector;
        this.Order = other.Order;

        //Initialize all components list
        int max = Enum.GetValues(typeof(ParameterUIComponentType)).Cast<int>().Max();
        for (int i = UIComponents.Count; i <= max; i++)
            UIComponents.Add(null);
    }

    public CommunicationParameter Clone()
    {
        return new CommunicationParameter(this);
    }

    public static bool operator ==(CommunicationParameter _this, CommunicationParameter other)
    {
        // Uses "is null" because "== null" would call this operator again and recurse. Two nulls
        // are equal, while null and non-null never are.
        if (_this is null)
            return other is null;

        return _this.Equals(other);
    }

    public static bool operator !=(CommunicationParameter _this, CommunicationParameter other)
    {
        return !(_this == other);
    }

    public override bool Equals(object obj)
    {
        // Requires the exact same runtime type, so an object of any other type, a derived one
        // included, never equals this one even with the same Id.
        if (obj == null || GetType() != obj.GetType())
            return false;

        CommunicationParameter d = obj as CommunicationParameter;
        return Id == d.Id;
    }

    /// <summary>
    /// Hashes the same Id that Equals compares, so equal parameters share a hash code, and a null
    /// Id hashes to 0.
    /// </summary>
    public override int GetHashCode()
    {
        return Id != null ? Id.GetHashCode() : 0;
    }
}
