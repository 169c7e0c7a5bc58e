/*
 * Keeps the COM port index and platform type in a JSON file named MotionVR.settings inside the
 * folder from ProgramFinder.GetSolviraDataFolder. LoadUserSettings fills the static userSettings
 * instance, which GetPlatformType and SaveUserSettings then read, so the platform type reads as
 * None until a load has run. If the file is missing, the manager's inspector-set instance is
 * adopted and written out as the new file.
 */
using System.IO;
using System.Linq;
using UnityEngine;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// Serializable lets JsonUtility and the Unity inspector read and write the public fields.
    /// </summary>
    [System.Serializable]
    public class MotionVR_UserSettings
    {
        /// <summary>
        /// The index of communication port
        /// </summary>
        public int COMIndex = -1;

        public PlatformType platformType = PlatformType.None;

        /// <summary>
        /// Appended directly to the folder path, so the leading slash is the separator; folder X
        /// gives X/MotionVR.settings.
        /// </summary>
        private static string motionVRSettingsFile = "/MotionVR.settings";

        public static MotionVR_UserSettings userSettings = null;

        public static PlatformType GetPlatformType()
        {
            if(userSettings == null)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetPlatformType: Invalid MotionVR_UserSettings instance");
                return PlatformType.None;
            }

            return userSettings.platformType;
        }

        /// <summary>
        /// Load user settings <br></br>
        /// Return existing config, else create and return default config
        /// </summary>
        /// <returns></returns>
        public static MotionVR_UserSettings LoadUserSettings()
        {
            // The same folder-plus-name path is rebuilt here and in SaveUserSettings, so both
            // always target one file.
            string dataPath = ProgramFinder.GetSolviraDataFolder();

            if (File.Exists(dataPath + motionVRSettingsFile))
            {
                try
                {
                    userSettings = JsonUtility.FromJson<MotionVR_UserSettings>(File.ReadAllText(dataPath + motionVRSettingsFile));
                    Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings loaded from " + dataPath + motionVRSettingsFile);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't read settings from " + dataPath + motionVRSettingsFile + ": " + e.Message);
                    userSettings = null;
                }

                // An unreadable file, or JSON that yields null, falls back to defaults: COMIndex
                // -1 and PlatformType.None.
                if (userSettings == null)
                {
                    userSettings = new MotionVR_UserSettings();
                }
            }
            else
            {
                // With no file, the manager's own instance becomes the static one, so later edits
                // to either object are seen by both.
                userSettings = MotionVR_Manager.instance.userSettings;

                if (Directory.Exists(dataPath))
                {
                    // The stream from File.Create is closed before WriteAllText so the file is not
                    // held open; the write happens only if the file now exists.
                    var streamCleaner = File.Create(dataPath + motionVRSettingsFile);
                    streamCleaner?.Close();
                    if (File.Exists(dataPath + motionVRSettingsFile))
                    {
                        Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings created at " + dataPath + motionVRSettingsFile);
                        File.WriteAllText(dataPath + motionVRSettingsFile, JsonUtility.ToJson(userSettings));
                    }
                    else
                    {
                        Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't create file at " + dataPath + motionVRSettingsFile);
                    }
                }
                else
                {
                    Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't find directory at " + dataPath);
                }
            }

            return userSettings;
        }

        /// <summary>
        /// Save current config in MotionVR.settings file
        /// </summary>
        public static void SaveUserSettings()
        {
            // Writes whatever userSettings holds at call time. A missing file is created only when
            // the folder already exists; otherwise nothing is saved and only a log line is
            // written.
            string dataPath = ProgramFinder.GetSolviraDataFolder();

            if (File.Exists(dataPath + motionVRSettingsFile))
            {
                File.WriteAllText(dataPath + motionVRSettingsFile, JsonUtility.ToJson(userSettings));

                Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings saved to " + dataPath + motionVRSettingsFile);
            }
            else
            {
                if (Directory.Exists(dataPath))
                {
                    var streamCleaner = File.Create(dataPath + motionVRSettingsFile);
                    streamCleaner?.Close();
                    if (File.Exists(dataPath + motionVRSettingsFile))
                    {
                        Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings created at " + dataPath + motionVRSettingsFile);
                        File.WriteAllText(dataPath + motionVRSettingsFile, JsonUtility.ToJson(userSettings));
                    }
                    else
                    {
                        Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't create file at " + dataPath + motionVRSettingsFile);
                    }
                }
                else
                {
                    Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't find directory at " + dataPath);
                }
            }
        }
    }
}
