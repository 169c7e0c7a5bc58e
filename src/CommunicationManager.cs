using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class CommunicationManager : ScriptableObject {
    #region Variables

    public CommunicationSettings InputSettings;

    public CommunicationSettings OutputSettings;

    public bool DebugMode;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    public CommunicationManager() {
        Init();
    }

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSetting</param>
    public CommunicationManager(string inputSettings) {
        Init(inputSettings);
    }

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSetting object</param>
    public CommunicationManager(CommunicationSettings inputSettings) {
        Init(inputSettings);
    }

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSetting</param>
    /// <param name="outputSettings">A serialized CommunicationSetting</param>
    public CommunicationManager(string inputSettings, string outputSettings) {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSetting</param>
    /// <param name="outputSettings">A CommunicationSetting object</param>
    public CommunicationManager(string inputSettings, CommunicationSettings outputSettings) {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSetting object</param>
    /// <param name="outputSettings">A CommunicationSetting object</param>
    public CommunicationManager(CommunicationSettings inputSettings, CommunicationSettings outputSettings) {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSetting object</param>
    /// <param name="outputSettings">A Serialized CommunicationSetting</param>
    public CommunicationManager(CommunicationSettings inputSettings, string outputSettings) {
        Init(inputSettings, outputSettings);
    }

    /// <summary>
    /// Copy constructor of the CommunicationManager class.
    /// </summary>
    /// <param name="other">CommunicationManager to copy.</param>
    public CommunicationManager(CommunicationManager other) {
        Init(other);
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    public void Init() {
        InputSettings = null;
        OutputSettings = null;
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSetting</param>
    public void Init(string inputSettings) {
        try {
            InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(inputSettings);
        } catch (JsonException e) {
            Debug.LogWarning("An error occured while deserializing input settings: " + e.Message);

            InputSettings = null;
        }

        OutputSettings = null;
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSetting object</param>
    public void Init(CommunicationSettings inputSettings) {
        InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        OutputSettings = null;
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSetting</param>
    /// <param name="outputSettings">A serialized CommunicationSetting</param>
    public void Init(string inputSettings, string outputSettings) {
        DeserializeInputSettings(inputSettings);
        DeserializeOutputSettings(outputSettings);
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSetting</param>
    /// <param name="outputSettings">A CommunicationSetting object</param>
    public void Init(string inputSettings, CommunicationSettings outputSettings) {
        DeserializeInputSettings(inputSettings);
        OutputSettings = outputSettings != null ? outputSettings.Clone() : null;
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSetting object</param>
    /// <param name="outputSettings">A CommunicationSetting object</param>
    public void Init(CommunicationSettings inputSettings, CommunicationSettings outputSettings) {
        InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        OutputSettings = outputSettings != null ? outputSettings.Clone() : null;
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSetting object</param>
    /// <param name="outputSettings">A serialized CommunicationSetting</param>
    public void Init(CommunicationSettings inputSettings, string outputSettings) {
        InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        DeserializeOutputSettings(outputSettings);
        DebugMode = false;
    }

    /// <summary>
    /// Initialize a CommunicationManager object.
    /// </summary>
    /// <param name="other">CommunicationManager to copy.</param>
    public void Init(CommunicationManager other) {
        InputSettings = other.InputSettings != null ? other.InputSettings.Clone() : null;
        OutputSettings = other.OutputSettings != null ? other.OutputSettings.Clone() : null;
        DebugMode = other.DebugMode;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance() {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init();
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSettings object.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(string inputSettings) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings);
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSettings object.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings);
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSettings object.</param>
    /// <param name="outputSettings">A serialized CommunicationSettings object.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(string inputSettings, string outputSettings) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A serialized CommunicationSettings object.</param>
    /// <param name="outputSettings">A CommunicationSettings object.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(string inputSettings, CommunicationSettings outputSettings) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSettings object.</param>
    /// <param name="outputSettings">A CommunicationSettings object.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings,
        CommunicationSettings outputSettings) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="inputSettings">A CommunicationSettings object.</param>
    /// <param name="outputSettings">A serialized CommunicationSettings object.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings, string outputSettings) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    /// <summary>
    /// Creates a CommunicationManager object.
    /// </summary>
    /// <param name="other">CommunicationManager to copy.</param>
    /// <returns>A new CommunicationManager object.</returns>
    public static CommunicationManager CreateInstance(CommunicationManager other) {
        var instance = ScriptableObject.CreateInstance<CommunicationManager>();
        instance.Init(other);
        return instance;
    }

    public static void SetLastWriteFile(string path, DateTime lastWriteTime) {
        if (File.Exists(path)) {
            File.SetLastWriteTime(path, lastWriteTime);
        }
    }

    /// <summary>
    /// Read the content of the file at the location 'filepath'.
    /// </summary>
    /// <param name="filepath">Path of the file you want read.</param>
    /// <returns>The content of the file.</returns>
    public static string ReadDataFromFile(string filepath) {
        return File.ReadAllText(filepath, Encoding.GetEncoding(1252));
    }

    /// <summary>
    /// Serializes the member variable InputSettings.
    /// </summary>
    /// <param name="filepath">If not empty, save serialized InputSettings at this location.</param>
    /// <returns>Serialized version of the member variable.</returns>
    public string SerializeInputSettings(string filepath) {
        string json = JsonConvert.SerializeObject(InputSettings);
        string formated = JToken.Parse(json).ToString(Formatting.Indented);

        if (DebugMode) {
            if (filepath != null && filepath != "")
                File.WriteAllText(filepath, formated, Encoding.GetEncoding(1252));
            return formated;
        }

        if (filepath != null && filepath != "")
            File.WriteAllText(filepath, json, Encoding.GetEncoding(1252));
        return json;
    }

    /// <summary>
    /// Serialize the member variable OutputSettings.
    /// </summary>
    /// <param name="filepath">If not empty, save serialized OutputSettings at this location.</param>
    /// <returns>Serialized version of the member variable.</returns>
    public string SerializeOutputSettings(string filepath) {
        string json = JsonConvert.SerializeObject(OutputSettings);
        string formated = JToken.Parse(json).ToString(Formatting.Indented);

        if (DebugMode) {
            if (filepath != null && filepath != "")
                File.WriteAllText(filepath, formated, Encoding.GetEncoding(1252));
            return formated;
        }

        if (filepath != null && filepath != "")
            File.WriteAllText(filepath, json, Encoding.GetEncoding(1252));
        return json;
    }

    /// <summary>
    /// Deserializes the member variable InputSettings.
    /// </summary>
    /// <param name="json">A serialized version of a Communication Settings class.</param>
    /// <returns>A CommunicaitonSettings deserialized from a JSON.</returns>
    public CommunicationSettings DeserializeInputSettings(string json) {
        try {
            InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(json);
        } catch (JsonException e) {
            if (DebugMode) {
                Debug.LogWarning("An error occured while deserializing input settings: " + e.Message);
            }

            InputSettings = null;
        }


        return InputSettings;
    }

    /// <summary>
    /// Deserializes the member variable OutputSettings.
    /// </summary>
    /// <param name="json">A serialized version of a Communication Settings class.</param>
    /// <returns>A CommunicaitonSettings deserialized from a JSON.</returns>
    public CommunicationSettings DeserializeOutputSettings(string json) {
        try {
            OutputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(json);
        } catch (JsonException e) {
            if (DebugMode) {
                Debug.LogWarning("An error occured while deserializing output settings: " + e.Message);
            }

            OutputSettings = null;
        }


        return OutputSettings;
    }

    /// <summary>
    /// Serializes any type of object and save it in a file.
    /// </summary>
    /// <param name="filepath">Location where the serialized object will be saved.</param>
    /// <param name="obj">Object to serialize.</param>
    /// <param name="beautifyJSON">Format the JSON into JSON.Formatting.Indeneted if set to true.</param>
    /// <returns>A serialized version of the object created with the JSON.Net library.</returns>
    public static string ExportClass(string filepath, object obj, bool beautifyJSON = false) {
        string json = JsonConvert.SerializeObject(obj);
        string formated = JToken.Parse(json).ToString(Formatting.Indented);

        if (!beautifyJSON) {
            File.WriteAllText(filepath, json, Encoding.GetEncoding(1252));
            return json;
        }

        File.WriteAllText(filepath, formated, Encoding.GetEncoding(1252));
        return formated;
    }

    /// <summary>
    /// Deserialize a JSON file to an object.
    /// </summary>
    /// <param name="filepath">The localtion of the JSON file.</param>
    /// <param name="type">A Serializable object type.</param>
    /// <param name="debugMode">Set it to true to print warning message when an error is encountered.</param>
    /// <returns>The deserialized object.</returns>
    public static object ImportClass(string filepath, Type type, bool debugMode = false) {
        string json = ReadDataFromFile(filepath);

        try {
            return JsonConvert.DeserializeObject(json, type);
        } catch (JsonException e) {
            if (debugMode) {
                Debug.LogWarning("An error occured while deserializing the JSON contained into '" + filepath + "': " +
                    e.Message);
            }

            return null;
        }
    }

    /// <summary>
    /// Create an instance of this class.
    /// </summary>
    /// <returns>A new Instance of a CommunicationManager class.</returns>
    public CommunicationManager Clone() {
        return CreateInstance(this);
    }

    #endregion
}
