/*
 * Keeps the tare baselines across runs: Save writes them beside the platform settings right after a
 * tare, Load puts them back into freshly loaded settings.
 */
using System.IO;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

namespace Solvira.Correctif
{
    public static class Tare
    {
        [System.Serializable]
        class Baselines
        {
            public TickInformation left;
            public TickInformation right;
        }

        static string FilePath => ProgramFinder.GetSolviraDataFolder() + "/StaticVR_Tare.settings";

        public static void Save(StaticVR_UserSettings settings)
        {
            if (settings == null || !Directory.Exists(ProgramFinder.GetSolviraDataFolder())) return;
            File.WriteAllText(FilePath, JsonUtility.ToJson(new Baselines { left = settings.LeftBaseline, right = settings.RightBaseline }));
        }

        public static void Load(StaticVR_UserSettings settings)
        {
            if (settings == null || !File.Exists(FilePath)) return;
            Baselines baselines = JsonUtility.FromJson<Baselines>(File.ReadAllText(FilePath));
            if (baselines == null) return;
            settings.LeftBaseline = baselines.left;
            settings.RightBaseline = baselines.right;
        }
    }
}
