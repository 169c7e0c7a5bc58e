/*
 * Serializable settings hold two COM port names, a tare baseline per platform and a minimal
 * weight, and are shared through the static userSettings. LoadUserSettings reads them from a JSON
 * file in the data folder, falling back to a default object or the manager's settings, and always
 * passes the result to Tare.Load. SaveUserSettings writes the shared copy back, creating the file
 * when the folder exists.
 */
using System;
using System.IO;
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    [Serializable]
    public class StaticVR_UserSettings
    {
        /// <summary>
        /// Assigned by LoadUserSettings and serialized by SaveUserSettings, so the save only
        /// reflects what a load or a caller put here.
        /// </summary>
        public static StaticVR_UserSettings userSettings;

        public string leftCOMPortName = "";
        public string rightCOMPortName = "";

        public TickInformation leftBaseline;
        public TickInformation rightBaseline;

        /// <summary>
        /// Total-weight threshold in kilograms below which the percentage readers and GetAxis in
        /// StaticVR_Inputs return zero.
        /// </summary>
        public float minimalWeight = 5;

        /// <summary>
        /// Creates an all-zero baseline on first read, so callers subtracting the baseline get a
        /// value instead of null.
        /// </summary>
        public TickInformation LeftBaseline { get {
                if (leftBaseline == null)
                {
                    leftBaseline = new TickInformation();
                }
                return leftBaseline;
            } set => leftBaseline = value; }

        public TickInformation RightBaseline
        {
            get
            {
                if (rightBaseline == null)
                {
                    rightBaseline = new TickInformation();
                }
                return rightBaseline;
            } set => rightBaseline = value;
        }

        public static StaticVR_UserSettings LoadUserSettings()
        {
            string path = ProgramFinder.GetSolviraDataFolder();
            // An existing file is parsed. If reading throws or the result is null, a new default
            // object is used.
            if (File.Exists(path + "/StaticVR.settings"))
            {
                try
                {
                    userSettings = JsonUtility.FromJson<StaticVR_UserSettings>(File.ReadAllText(path + "/StaticVR.settings"));
                    Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings loaded from " + path + "/StaticVR.settings");
                }
                catch (System.Exception e)
                {
                    userSettings = null;
                    Debug.LogWarning("<color=#0BA8E8><b>[StaticVR]</b></color> Can't read settings at " + path + "/StaticVR.settings, default settings used : " + e.Message);
                }            
                // Covers both the caught exception and any null result from parsing.
                if (userSettings == null)
                {

                    userSettings = new StaticVR_UserSettings();
                }
            }
            else
            {
                // With no file, the manager instance's settings are adopted, which needs
                // StaticVR_Manager.instance to be set. They are then written to a new file if the
                // folder exists.
                userSettings = StaticVR_Manager.instance.userSettings;
                if (Directory.Exists(path))
                {
                    // The file is created and its handle closed before WriteAllText. The existence
                    // check then decides between writing the JSON and logging a failure.
                    var filestream = File.Create(path + "/StaticVR.settings");
                    filestream?.Close();

                    if (File.Exists(path + "/StaticVR.settings"))
                    {
                        Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings created at " + path + "/StaticVR.settings");
                        File.WriteAllText(path + "/StaticVR.settings", JsonUtility.ToJson(userSettings));
                    }
                    else
                    {
                        Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't create file at " + path + "/StaticVR.settings");
                    }
                }
                else
                {
                    Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't find directory at " + path);
                }
            }

            // Reached on every branch, so the tare step gets the settings whether they came from
            // disk, defaults or the manager.
            Solvira.Correctif.Tare.Load(userSettings);

            return userSettings;
        }
        /// <summary>
        /// Save the current user settings file to persistent data folder.
        /// </summary>
        public static void SaveUserSettings()
        {
            // Follows the same create-if-missing path as loading. Log lines for success appear
            // only when the manager's Verbose flag is set, so a manager instance is needed here.
            string path = ProgramFinder.GetSolviraDataFolder();
            if (File.Exists(path + "/StaticVR.settings"))
            {
                File.WriteAllText(path + "/StaticVR.settings", JsonUtility.ToJson(userSettings));
                if (StaticVR_Manager.instance.Verbose)
                {
                    Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings saved to " + path + "/StaticVR.settings");
                }
            }
            else
            {
                if (Directory.Exists(path))
                {
                    var filestream = File.Create(path + "/StaticVR.settings");
                    filestream?.Close();

                    if (File.Exists(path + "/StaticVR.settings"))
                    {
                        if (StaticVR_Manager.instance.Verbose)
                        {
                            Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings created at " + path + "/StaticVR.settings");
                        }                    
                        File.WriteAllText(path + "/StaticVR.settings", JsonUtility.ToJson(userSettings));
                    }
                    else
                    {
                        Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't create file at " + path + "/StaticVR.settings");
                    }
                }
                else
                {
                    Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't find directory at " + path);
                }
            }
        }

    }
}
