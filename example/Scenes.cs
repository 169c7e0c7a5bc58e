/*
 * The scenes as a scene file would hold them: objects, their components, the references between
 * them and the listeners their UI events call. Build index 0 is the menu, whose first object
 * carries the licence check; the builders are public so a test can build a scene on its own.
 */
using System;
using System.Collections.Generic;
using LorreNix.QLM;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        public const int MenuIndex = 0;

        public static void Register()
        {
            Engine.RegisterScene("Menu", Menu);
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

        /// <summary>The menu's own objects.</summary>
        public static void MenuContent()
        {
        }
    }
}
