/*
 * Builds a configured QlmLicense object and decides whether the stored licence on this machine can
 * be used. GenerateLicense sets up the product and key storage. IsLicenceValid reads the stored
 * keys (or the evaluation key) and has ValidateLicense check them locally against the hardware ID;
 * an optional server check and reactivation may follow. The feature overload then also demands at
 * least one enabled feature. DisplayLicenseForm launches the external activation wizard and
 * returns its exit code; no state is kept between calls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using QlmLicenseLib;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LorreNix.QLM
{
    public static class QLMInternal
    {
        #region Private Methods
        /// <summary>
        /// Creates a new licence object on every call. The product identity comes from
        /// licenseInformation, keys are stored under the local machine registry hive, and the
        /// fourth DefineProduct argument is left empty.
        /// </summary>
        public static QlmLicense GenerateLicense(QLMLicenseChecker.LicenseInformations licenseInformation)
        {
            QlmLicense qlmLicense = new QlmLicense();
            qlmLicense.DefineProduct(licenseInformation.productID, 
                licenseInformation.productName, 
                licenseInformation.productMajorVersion, 
                licenseInformation.productMinorVersion, 
                "", 
                licenseInformation.persistanceKey);

            qlmLicense.LicenseEngineLibrary = ELicenseEngineLibrary.QlmLicenseLibrary;

            qlmLicense.PublicKey = licenseInformation.publicKey;
            qlmLicense.CommunicationEncryptionKey = "<communication-encryption-key>";
            qlmLicense.DefaultWebServiceUrl = "https://quicklicensemanager.com/solvira-lab/qlm/qlmservice.asmx";
            qlmLicense.StoreKeysLocation = EStoreKeysTo.RegistryLocalMachine;
            
            // The old system only switches the encryption algorithm. Everything in the else
            // branch, including the RSA public key and turning server validation off, applies only
            // to the new system.
            if (licenseInformation.useOldLicenseSystem)
            {
                qlmLicense.EncryptionAlgorithm = QlmEncryptionAlgorigthm.TripleDes;
            }
            else
            {
                qlmLicense.StoreKeysOptions = EStoreKeysOptions.EncryptKeys;
                qlmLicense.ValidateOnServer = false;
                qlmLicense.PublishAnalytics = false;
                qlmLicense.EvaluationPerUser = true;
                qlmLicense.EnableMultibyte = true;
                qlmLicense.ExpiryDateRoundHoursUp = true;
                qlmLicense.EnableSoapExtension = true;
                qlmLicense.RsaPublicKey = "<RSAKeyValue><Modulus>6EmvW6Rw0gRJ7Z+M0rghp5eIkbfDOq7MKGyms+mIa9ZSq7X8lqRgftII1OnGRLWdVYr18gQ9IMGtlZsfoG1wNZ7hjvRAtlFRqfD+y29hkHcRI+OwHX0TTFIU2aCd0iJeBHmcYgGlA5wipnt6zPb4GH0V/fg1aqLbEpi/umbh9i0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            }

            qlmLicense.EnableClientLanguageDetection = true;

            return qlmLicense;
        }

        /// <summary>
        /// Returns true only when local validation (or reactivation) succeeds and at least one of
        /// enabledFeatures is on in the licence. When verbose is false, nothing is logged.
        /// </summary>
        public static bool IsLicenceValid(QlmLicense qlmLicense, List<QLMFeatures.QLMFeature> enabledFeatures, bool verbose)
        {
            string computerID = Environment.MachineName;
            ELicenseBinding licenseBinding = ELicenseBinding.UseHardwareID;
            string activationKey = "";
            string computerKey = "";
            string returnMsg = string.Empty;
            bool needsActivation = false;

            string commuterKey = string.Empty;
            string activationKeyFromKeys = string.Empty;

            bool isLicenseValid = false;
            bool needServerValidation = false;
            bool needReactivation = false;

            bool needUpdate = false;

            // ReadKeys fills its two refs from storage: the first becomes the activation key and
            // the second the computer key.
            qlmLicense.ReadKeys(ref commuterKey, ref activationKeyFromKeys);

            if (!string.IsNullOrEmpty(commuterKey))
                activationKey = commuterKey;
            if (!string.IsNullOrEmpty(activationKeyFromKeys))
                computerKey = activationKeyFromKeys;

            // With no stored keys, the evaluation key, if there is one, is used as the activation
            // key. With no key at all, the check ends as invalid.
            if (string.IsNullOrEmpty(activationKey) && string.IsNullOrEmpty(computerKey))
            {
                if (string.IsNullOrEmpty(qlmLicense.EvaluationLicenseKey))
                {
                    if (verbose)
                        Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#ff0000> Can't find activationKey, computerKey or EvaluationLicenseKey</color>");
                    returnMsg = "No license key was found.";
                    return false;
                }
                else
                {
                    activationKey = qlmLicense.EvaluationLicenseKey;
                }
            }

            // computerID starts as the machine name. ValidateLicense may replace it when the
            // binding is not the hardware ID.
            isLicenseValid = ValidateLicense(qlmLicense, activationKey, computerKey, ref computerID, licenseBinding, ref needsActivation, ref returnMsg);

            string results;
            EServerErrorCode serverErrorCode = default(EServerErrorCode);
            // The server is asked only after local success and only when ValidateOnServer is set.
            // A refusal ends the check as invalid.
            if (isLicenseValid && qlmLicense.ValidateOnServer)
            {
                results = string.Empty;
                ILicenseInfo outLicenseInfo = new LicenseInfo();
                if (!qlmLicense.ValidateLicenseOnServerEx2(string.Empty,
                    activationKey,
                    computerKey,
                    computerID,
                    Environment.MachineName,
                    true,
                    ref outLicenseInfo,
                    ref serverErrorCode,
                    ref results))
                {
                    if (verbose)
                        Debug.Log("<b><color=#00ffff>[QLM]</color></b> <color=#ff0000>Can't valid the license key on server.</color>");
                    returnMsg = results;
                    return false;
                }

                // The server result counts as an update if it reports a new expiry date, new
                // features, or a floating seat count other than -1.
                needUpdate = outLicenseInfo.NewExpiryDate != DateTime.MinValue || !string.IsNullOrEmpty(outLicenseInfo.NewFeatures) || outLicenseInfo.NewFloatingSeats != -1;
            }

            // Operator precedence makes this (needsActivation | needReactivation | needUpdate) &&
            // ValidateOnServer. Reactivation is therefore tried only with server validation on,
            // and its result replaces the local one.
            if (needsActivation | needReactivation | needUpdate && qlmLicense.ValidateOnServer)
                isLicenseValid = ReactivateKey(qlmLicense, computerID, activationKey);

            // This runs even after a failed validation. A null or empty feature list always fails
            // here, so callers must pass at least one feature.
            if (!MatchWithAllowedFeatures(qlmLicense, enabledFeatures))
            {
                if (verbose)
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b> <color=#ff0000>Can't find the needed features.</color>");
                returnMsg = "Needed features was not found.";
                return false;
            }

            if (verbose)
            {
                if (isLicenseValid)
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#00ff00> License status : " + isLicenseValid + ".</color>");
                else
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#ff0000> License status : " + isLicenseValid + ".</color>");
            }

            return isLicenseValid;
        }

        /// <summary>
        /// Follows the same steps as the overload above, but with no feature test and with logging
        /// always on. QLMLicenseManager uses it for the older product licences.
        /// </summary>
        public static bool IsLicenceValid(QlmLicense qlmLicense)
        {
            string computerID = Environment.MachineName;
            ELicenseBinding licenseBinding = ELicenseBinding.UseHardwareID;
            string activationKey = "";
            string computerKey = "";
            string returnMsg = string.Empty;
            bool needsActivation = false;

            string commuterKey = string.Empty;
            string activationKeyFromKeys = string.Empty;

            bool isLicensevalid = false;
            bool needServerValidation = false;
            bool needReactivation = false;

            bool needUpdate = false;

            qlmLicense.ReadKeys(ref commuterKey, ref activationKeyFromKeys);

            if (!string.IsNullOrEmpty(commuterKey))
                activationKey = commuterKey;
            if (!string.IsNullOrEmpty(activationKeyFromKeys))
                computerKey = activationKeyFromKeys;

            if (string.IsNullOrEmpty(activationKey) && string.IsNullOrEmpty(computerKey))
            {
                if (string.IsNullOrEmpty(qlmLicense.EvaluationLicenseKey))
                {
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b><color=#ff0000> Can't find activationKey, computerKey or EvaluationLicenseKey</color>");
                    returnMsg = "No license key was found.";
                    return false;
                }
                else
                {
                    activationKey = qlmLicense.EvaluationLicenseKey;
                }
            }

            isLicensevalid = ValidateLicense(qlmLicense, activationKey, computerKey, ref computerID, licenseBinding, ref needsActivation, ref returnMsg);

            string results;
            EServerErrorCode serverErrorCode = default(EServerErrorCode);
            if (isLicensevalid && qlmLicense.ValidateOnServer)
            {
                results = string.Empty;
                ILicenseInfo outLicenseInfo = new LicenseInfo();
                if (!qlmLicense.ValidateLicenseOnServerEx2(string.Empty,
                    activationKey,
                    computerKey,
                    computerID,
                    Environment.MachineName,
                    true,
                    ref outLicenseInfo,
                    ref serverErrorCode,
                    ref results))
                {
                    Debug.Log("<b><color=#00ffff>[QLM]</color></b> <color=#ff0000>Can't valid the license key on server.</color>");
                    returnMsg = results;
                    return false;
                }

                needUpdate = outLicenseInfo.NewExpiryDate != DateTime.MinValue || !string.IsNullOrEmpty(outLicenseInfo.NewFeatures) || outLicenseInfo.NewFloatingSeats != -1;
            }

            if (needsActivation | needReactivation | needUpdate && qlmLicense.ValidateOnServer)
                isLicensevalid = ReactivateKey(qlmLicense, computerID, activationKey);

            Debug.Log("<b><color=#00ffff>[QLM]</color></b> License status : " + isLicensevalid + ".");

            return isLicensevalid;
        }

        /// <summary>
        /// Starts the wizard found next to the executing assembly and points it at the settings XML
        /// in the sibling Resources folder. It chooses French or English from the system language
        /// and waits for the wizard to close. Returns the wizard's exit code, -1 if it could not be
        /// started, or 4 if building the paths threw.
        /// </summary>
        public static int DisplayLicenseForm(QLMLicenseChecker.LicenseInformations licenseInformation)
        {
            int result;
            try

            {
                string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // With the assembly in folder D, the settings file resolves to
                // D\..\Resources\xmlFilePath.
                string resourcesDirectory = Path.Combine(directoryName, "..\\Resources");
                string lang = (Application.systemLanguage == SystemLanguage.French) ? "fr" : "en";

                result = LaunchProcess(Path.Combine(directoryName, "QlmLicenseWizard.exe"), "/settings \"" + Path.Combine(resourcesDirectory, licenseInformation.xmlFilePath) + "\" /locale " + lang, true, ProcessWindowStyle.Normal);
            }
            catch (Exception)
            {
                result = 4;
            }
            return result;
        }

        /// <summary>
        /// Environment variables in the path and arguments are expanded first. The exit code is
        /// returned only when bWait is true; when not waiting, or on any exception, the result is
        /// -1.
        /// </summary>
        private static int LaunchProcess(string filename, string args, bool bWait, ProcessWindowStyle windowStyle)
        {
            try
            {
                string filename2 = Environment.ExpandEnvironmentVariables(filename);
                string arguments = Environment.ExpandEnvironmentVariables(args);
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = filename2;
                processStartInfo.Arguments = arguments;
                processStartInfo.WindowStyle = windowStyle;
                processStartInfo.Verb = "open";
                Process process = new Process();
                process.StartInfo = processStartInfo;
                process.Start();
                if (bWait)
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Needs a reachable server: if the ping fails, nothing changes and false is returned.
        /// Otherwise the licence is reactivated for computerID and the new computer key from the
        /// response is validated with hardware binding. The key pair is written back to storage
        /// only when that validation passes.
        /// </summary>
        private static bool ReactivateKey(QlmLicense license, string computerID, string activationKey)
        {
            bool result = false;
            string computerKey = string.Empty;

            DateTime serverTimeUtc = default(DateTime);
            string pingResults = string.Empty;
            if (!license.PingEx(string.Empty, ref pingResults, ref serverTimeUtc))
            {
                return false;
            }
            string reactivateLicenseResults = string.Empty;
            license.ReactivateLicense(license.DefaultWebServiceUrl, activationKey, computerID, ref reactivateLicenseResults);

            ILicenseInfo outLicenseInfo = new LicenseInfo();
            string errorMessage = string.Empty;

            if (license.ParseResults(reactivateLicenseResults, ref outLicenseInfo, ref errorMessage))
            {
                computerKey = outLicenseInfo.ComputerKey;
                bool needsActivation = false;
                string ret = string.Empty;
                result = ValidateLicense(license, activationKey, computerKey, ref computerID, ELicenseBinding.UseHardwareID, ref needsActivation, ref ret);
                if (result)
                {
                    license.StoreKeys(activationKey, computerKey);
                }
            }

            return result;
        }

        /// <summary>
        /// One match is enough, since the loop returns on the first feature the licence enables.
        /// </summary>
        private static bool MatchWithAllowedFeatures(QlmLicense license, List<QLMFeatures.QLMFeature> enabledFeatures)
        {
            if (enabledFeatures == null || enabledFeatures.Count == 0)
                return false;

            foreach(QLMFeatures.QLMFeature feat in enabledFeatures)
            {
                if (license.IsFeatureEnabledEx(feat.featureSet, feat.featureID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates with the computer key when present, otherwise with the activation key. With
        /// neither key it returns false without touching returnMsg or computerID. A key that passes
        /// the status flags but belongs to an Activation-type licence is reported as needing
        /// activation and counted as not valid.
        /// </summary>
        public static bool ValidateLicense(
            QlmLicense qlmlicense,
            string activationKey,
            string computerKey,
            ref string computerID,
            ELicenseBinding licenseBinding,
            ref bool needsActivation,
            ref string returnMsg)
        {
            bool licenseValidated = false;
            needsActivation = false;
            string licenseKey = computerKey;
            if (string.IsNullOrEmpty(licenseKey))
            {
                licenseKey = activationKey;
                if (string.IsNullOrEmpty(licenseKey))
                {
                    return false;
                }
            }
            if (licenseBinding == ELicenseBinding.UseHardwareID)
            {
                // Hardware binding validates against the given computerID. Other bindings let the
                // library compute the computer ID and pass it back through the ref.
                returnMsg = qlmlicense.ValidateLicenseEx(licenseKey, computerID);
            }
            else
            {
                returnMsg = qlmlicense.ValidateLicenseEx3(licenseKey, licenseBinding, false, false);
                computerID = qlmlicense.GetComputerID(licenseBinding);
            }

            // The flags are checked in order. Any of 8, 16, 256, 1024 or 128 rejects; then 32
            // rejects; then 4 accepts unless 64 is also set; then 2 accepts. If nothing matches,
            // the result stays false.
            int status = (int)qlmlicense.GetStatus();
            if (IsTrue(status, 8) || IsTrue(status, 16) || IsTrue(status, 256) || IsTrue(status, 1024) || IsTrue(status, 128))
            {
                licenseValidated = false;
            }
            else if (IsTrue(status, 32))
            {
                licenseValidated = false;
            }
            else if (IsTrue(status, 4))
            {
                if (IsTrue(status, 64))
                {
                    licenseValidated = false;
                }
                else
                {
                    licenseValidated = true;
                }
            }
            else if (IsTrue(status, 2))
            {
                licenseValidated = true;
            }
            if (licenseValidated && qlmlicense.LicenseType == ELicenseType.Activation)
            {
                needsActivation = true;
                licenseValidated = false;
            }
            return licenseValidated;
        }

        /// <summary>
        /// Returns true when the common bits of the two values equal either value, meaning one
        /// value's bits all lie inside the other. IsTrue(6, 4) is true because 6 &amp; 4 = 4, while
        /// IsTrue(5, 2) is false because 5 &amp; 2 = 0. A status of 0 matches every flag, so it
        /// lands in the first rejecting branch.
        /// </summary>
        private static bool IsTrue(int nVal1, int nVal2)
        {
            return (nVal1 & nVal2) == nVal1 || (nVal1 & nVal2) == nVal2;
        }
        #endregion Private Methods
    }
}
