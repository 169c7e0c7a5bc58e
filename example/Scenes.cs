/*
 * The scenes as a scene file would hold them: objects, their components, the references between
 * them and the listeners their UI events call. Build index 0 is the menu, whose first object
 * carries the licence check; the builders are public so a test can build a scene on its own.
 * Each part of a scene is built in its own file (partial methods below).
 */
using System.Collections.Generic;
using LorreNix.QLM;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        public const int MenuIndex = 0, GameIndex = 1, AnalysisIndex = 2, FileDialogsIndex = 3;

        public static void Register()
        {
            Engine.RegisterScene("Menu", Menu);
            Engine.RegisterScene("Game", Game);
            Engine.RegisterScene("Analysis", Analysis);
            Engine.RegisterScene("FileDialogs", FileDialogs);
        }

        /// <summary>Registers the scenes with the menu built without its licence check: for
        /// tests and tries, which begin behind the licence gate.</summary>
        public static void RegisterBehindLicence()
        {
            Engine.RegisterScene("Menu", MenuContent);
            Engine.RegisterScene("Game", Game);
            Engine.RegisterScene("Analysis", Analysis);
            Engine.RegisterScene("FileDialogs", FileDialogs);
        }

        /// <summary>Scene 0: the licence check first, then the menu.</summary>
        public static void Menu()
        {
            Licence();
            MenuContent();
        }

        /// <summary>The licence manager as a shipped build holds it.</summary>
        public static QLMLicenseManager Licence()
        {
            var manager = new GameObject("QLMLicenseManager").AddComponent<QLMLicenseManager>();
            manager.SolviraLicenseChecker = new QLMLicenseChecker
            {
                QLMLicenseInformations = new QLMLicenseChecker.LicenseInformations
                {
                    productID = 3,
                    productName = Application.productName,
                    productMajorVersion = 1,
                    productMinorVersion = 0,
                    persistanceKey = "Program_1.0",
                    publicKey = "<public-key>",
                }
            };
            manager.OldLicenseCheckers = new List<QLMLicenseChecker>();
            manager.enabledFeatures = new List<string> { "FeatureID_3_2" };
            return manager;
        }

        /// <summary>The menu's own objects (scene 0 without the licence check).</summary>
        public static void MenuContent()
        {
            MenuObjects();          // MenuScene.cs: identity, tabs, session settings, settings file
            StaticVRObjects();      // StaticVRScene.cs: force plates and their panels
            MotionVRObjects();      // MotionVRScene.cs: motion platform and its panels
            RecordingObjects();     // RecordingScene.cs: recorder and information panel
            TrackerObjects();       // TrackerScene.cs: VR trackers
            MenuExchangeObjects();  // ExchangeScene.cs: patient-manager exchange in the menu
        }

        /// <summary>Scene 1: the door game.</summary>
        public static void Game()
        {
            GameObjects();          // GameScene.cs: doors, ropes, steering, score, panel, quit
            SceneryObjects();       // SceneryScene.cs: terrain, decor, time of day, view
            GameExchangeObjects();  // ExchangeScene.cs: patient-manager exchange in the game
        }

        /// <summary>Scene 2: the balance analyses' test bench.</summary>
        public static void Analysis() => AnalysisObjects();   // AnalysisScene.cs

        /// <summary>Scene 3: the file dialog buttons.</summary>
        public static void FileDialogs() => FileDialogObjects(); // FileDialogScene.cs

        static partial void MenuObjects();
        static partial void StaticVRObjects();
        static partial void MotionVRObjects();
        static partial void RecordingObjects();
        static partial void TrackerObjects();
        static partial void MenuExchangeObjects();
        static partial void GameObjects();
        static partial void SceneryObjects();
        static partial void GameExchangeObjects();
        static partial void AnalysisObjects();
        static partial void FileDialogObjects();
    }
}
