/*
 * Loads key=value pairs from settings.cfg into a dictionary held by one persistent instance, and
 * exposes static typed getters over it. Awake keeps the first instance, loads the file, moves the
 * object to the scene root and marks it to survive scene loads. Later instances destroy their game
 * object. The getters throw ArgumentException for an unknown key and FormatException when the text
 * does not parse, so callers check Exists first or catch.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Settings : MonoBehaviour
{
    public static Settings instance = null;
    public Color debugColor = new Color(0.5f, 0.5f, 0.5f);

    public Dictionary<string, string> settings = new Dictionary<string, string>();

    private void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
            Load();
            // Detaching is needed because DontDestroyOnLoad only works on root game objects.
            transform.SetParent(null);
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Load()
    {
        string debugPrefixe = "<color=#" + ColorUtility.ToHtmlStringRGB(debugColor) + "><b>[Settings]</b></color> ";
        // The file sits one level above Application.dataPath; in the editor that is the project
        // folder.
        string path = Application.dataPath + "/../settings.cfg";
        Debug.Log(debugPrefixe + "Load settings");

        if (File.Exists(path))
        {
            using (StreamReader sr = new StreamReader(path))
            {
                string line = "";
                while ((line = sr.ReadLine()) != null)
                {
                    string[] data = line.Split('=');

                    // Only lines with exactly one '=' and a non-empty key are kept, and nothing is
                    // trimmed. For example, volume=0.8 stores volume with the value 0.8. a=b=c
                    // splits into three parts and is logged as unreadable. flag= is kept with an
                    // empty value.
                    if (line.Length > 0 && data.Length == 2 && data[0] != "")
                    {
                        string key = data[0];
                        string value = data[1];

                        // A repeated key is not rejected: the later line overwrites the earlier
                        // value.
                        if (settings.ContainsKey(data[0]))
                        {
                            Debug.Log(debugPrefixe + "Warning : Already set setting " + key + "!");
                            settings[key] = value;
                        }
                        else
                        {
                            Debug.Log(debugPrefixe + "New parameter : " + key + " = " + value);
                            settings.Add(key, value);
                        }
                    }
                    else
                    {
                        Debug.Log(debugPrefixe + "Can't read line : " + line);
                    }
                }
            }
        }
        else
        {
            Debug.Log(debugPrefixe + "Create file at : " + path);
            // An empty file is created so the next run finds it; Dispose closes the handle that
            // File.Create opens.
            File.Create(path).Dispose();
        }
    }

    /// <summary>
    /// Reads through the static instance, so a call before any Settings Awake has run throws
    /// NullReferenceException.
    /// </summary>
    public static bool Exists(string key)
    {
        return instance.settings.ContainsKey (key);
    }

    public static string GetString(string key)
    {
        if(!Exists(key))
        {
            throw new ArgumentException("Parameter doesn't exist", key);
        }

        return instance.settings[key];
    }

    public static bool GetBool(string key)
    {
        if (!Exists(key))
        {
            throw new ArgumentException("Parameter doesn't exist", key);
        }

        try
        {
            // bool.Parse accepts true or false in any letter case with surrounding whitespace;
            // values such as 1 or yes end in the FormatException below.
            return bool.Parse(instance.settings[key]);
        }
        catch (Exception e)
        {
            throw new FormatException("Can't parse argument to bool");
        }
    }

    public static int GetInt(string key)
    {
        if (!Exists(key))
        {
            throw new ArgumentException("Parameter doesn't exist", key);
        }

        try
        {
            return int.Parse(instance.settings[key]);
        }
        catch (Exception e)
        {
            throw new FormatException("Can't parse argument to int");
        }
    }

    public static float GetFloat(string key)
    {
        if (!Exists(key))
        {
            throw new ArgumentException("Parameter doesn't exist", key);
        }

        try
        {
            // InvariantCulture makes 0.5 parse with a dot as the decimal separator whatever the
            // system locale is.
            return float.Parse(instance.settings[key], System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            throw new FormatException("Can't parse argument to float");
        }
    }

}
