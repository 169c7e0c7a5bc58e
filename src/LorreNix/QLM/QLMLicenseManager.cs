/*
 * Gates application start on a licence. On Start it first compares the MD5 of the bundled
 * QlmLicenseLib.dll with a stored value. It then looks for a valid primary licence with at least
 * one enabled feature, and optionally for any older product licence. When nothing is valid it
 * opens the activation wizard, checks again after the wizard closes, and quits if the wizard
 * returned 4 or the licence is still invalid; a single instance is tracked statically for other
 * code to reach.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

namespace LorreNix.QLM
{
    public class QLMLicenseManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first component to wake, or by GetSingleton. Later duplicates leave it
        /// unchanged but stay alive.
        /// </summary>
        private static QLMLicenseManager instance = null;

        #region Public Members

        public static string QLM_MD5 = "8c4e7aadffff3da1830e6ca311cdb4cc";

        public QLMLicenseChecker SolviraLicenseChecker;
        public List<QLMLicenseChecker> OldLicenseCheckers;

        public bool enableOldLicenseValidation;
        /// <summary>
        /// Strings in the QLMFeatures ID form, such as "FeatureID_3_4". Only catalogue entries
        /// whose ID appears here are required by the primary check.
        /// </summary>
        public List<string> enabledFeatures = new List<string>();

        public bool verbose = true;
        
        #endregion Public Members

        #region Unity Methods

        private void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
            }
        }

        #endregion Unity Methods

        #region Getters

        /// <summary>
        /// Returns the tracked instance if there is one, otherwise the first instance found in the
        /// scene, otherwise a new one on a generated GameObject.
        /// </summary>
        public static QLMLicenseManager GetSingleton()
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<QLMLicenseManager>();

                if (instance == null)
                {
                    GameObject obj = new GameObject("generated_QLMLicenseManager");
                    instance = obj.AddComponent<QLMLicenseManager>();
                }
            }
            
            return instance;
        }
        #endregion

        private void Start()
        {
            if (verbose)
                Debug.Log("<b><color=#00ffff>[QLM]</color></b> Check for license key...");

            // Application.Quit does not end this method, so the steps below still run in this
            // frame.
            if (!MD5_CheckSum())
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b> Invalid QLM file detected!");
                Application.Quit();
            }

            if (!IsAnyLicenseValid())
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#ff0000> There is no valid key found on this computer!</color>");
                int result = QLMInternal.DisplayLicenseForm(SolviraLicenseChecker.QLMLicenseInformations);
                // The second check picks up any keys the wizard stored. The value 4 is also what
                // DisplayLicenseForm returns when it fails before launching.
                if (result == 4 || !IsAnyLicenseValid())
                {
                    Application.Quit();
                }
            }
            else
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#00ff00> Valid key was found.</color>");
            }
        }

        private bool IsAnyLicenseValid()
        {
            try
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b> Looking for primary key " + SolviraLicenseChecker.QLMLicenseInformations.productName +" :");

                // Only catalogue features whose ID is listed in enabledFeatures are passed on. If
                // none match, the primary check always fails.
                if (SolviraLicenseChecker.CheckForLicense(QLMFeatures.GetAllFeaturesList().FindAll(x => enabledFeatures.Contains(x.ID) ), verbose))
                {
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#00ff00> Primary key found on the computer!</color>");
                    return true;
                }

                // Old checkers are tried in list order with no feature requirement, and the first
                // valid one wins.
                if (enableOldLicenseValidation)
                {
                    foreach (QLMLicenseChecker licenseCheck in OldLicenseCheckers)
                    {
                        if (verbose)
                            Debug.Log("<b><color=#00ffff>[QLM]</color></b> Looking for secondary key " + licenseCheck.QLMLicenseInformations.productName + " :");

                        if (licenseCheck.CheckForLicense())
                        {
                            Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#00ff00> Secondary key found on the computer!</color>");
                            return true;
                        }
                    }
                }

                Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#ff0000> Can't find any valid key on this computer!</color>");

            }
            catch (System.Exception)
            {

                // Any exception thrown during the checks counts as no valid licence.
                return false;
            }
            return false;
        }

        private bool MD5_CheckSum()
        {
            string pathToCheck = Application.dataPath + "/Managed/QlmLicenseLib.dll";
            return GetMD5(pathToCheck) == QLM_MD5;
        }

        /// <summary>
        /// Returns lowercase hex without dashes, the same form as QLM_MD5. A missing file gives an
        /// empty string, which fails the comparison.
        /// </summary>
        private string GetMD5(string filePath)
        {
            if (File.Exists(filePath))
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        var hash = md5.ComputeHash(stream);
                        return System.BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    }
                }
            }

            return "";
        }


        /// <summary>
        /// Opens the wizard on demand and ignores its exit code.
        /// </summary>
        public void OpenLicenseForm()
        {
            QLMInternal.DisplayLicenseForm(SolviraLicenseChecker.QLMLicenseInformations);
        }

    }
}
