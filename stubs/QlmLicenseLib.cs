// Stand-in for QlmLicenseLib, the Quick License Manager client library (namespace QlmLicenseLib).
// It holds only the members the project calls (from src/LorreNix/QLM/QLMInternal.cs).
//
// It stands for a licence system that always refuses, as on a machine that was never activated
// and cannot reach the licence server:
// - the key store is empty: ReadKeys gives no activation key and no computer key, StoreKeys keeps
//   nothing, and there is no evaluation key;
// - every key validated is refused: ValidateLicenseEx/ValidateLicenseEx3 return a message saying
//   the key is invalid and GetStatus reports EKeyInvalid (it does so from the start);
// - no feature is enabled (no key was ever validated to carry features);
// - the server never answers: PingEx, ValidateLicenseOnServerEx2 and ParseResults return false
//   with a message, ReactivateLicense gets an empty response.
// Nothing here can make a key valid.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QlmLicenseLib
{
    public enum ELicenseEngineLibrary
    {
        QlmLicenseLibrary,
    }

    public enum EStoreKeysTo
    {
        RegistryLocalMachine,
    }

    public enum EStoreKeysOptions
    {
        EncryptKeys,
    }

    public enum QlmEncryptionAlgorigthm
    {
        TripleDes,
    }

    public enum ELicenseBinding
    {
        ComputerName,
        UseHardwareID,
    }

    /// <summary>The kind of licence a validated key carries; None while no key is valid.</summary>
    public enum ELicenseType
    {
        None,
        Evaluation,
        Permanent,
        Activation,
    }

    /// <summary>Status flags of the last validation, as the caller tests them.</summary>
    [Flags]
    public enum ELicenseStatus
    {
        EKeyPermanent = 2,
        EKeyDemo = 4,
        EKeyInvalid = 8,
        EKeyProductInvalid = 16,
        EKeyVersionInvalid = 32,
        EKeyExpired = 64,
        EKeyTampered = 128,
        EKeyMachineInvalid = 256,
        EKeyExceededAllowedInstances = 1024,
    }

    public enum EServerErrorCode
    {
        Success,
        ServerUnreachable,
    }

    public interface ILicenseInfo
    {
        string ComputerKey { get; }
        DateTime NewExpiryDate { get; }
        string NewFeatures { get; }
        int NewFloatingSeats { get; }
    }

    /// <summary>What a server reply carries; empty (no new key, no update) until one is parsed.</summary>
    public class LicenseInfo : ILicenseInfo
    {
        public string ComputerKey { get; private set; } = "";
        public DateTime NewExpiryDate { get; private set; } = DateTime.MinValue;
        public string NewFeatures { get; private set; } = "";
        public int NewFloatingSeats { get; private set; } = -1;
    }

    public class QlmLicense
    {
        private int productID;
        private string productName = "";
        private int majorVersion;
        private int minorVersion;
        private string encryptionKey = "";
        private string productGuid = "";
        private ELicenseStatus status = ELicenseStatus.EKeyInvalid;

        public ELicenseEngineLibrary LicenseEngineLibrary { get; set; }
        public string PublicKey { get; set; } = "";
        public string CommunicationEncryptionKey { get; set; } = "";
        public string DefaultWebServiceUrl { get; set; } = "";
        public EStoreKeysTo StoreKeysLocation { get; set; }
        public EStoreKeysOptions StoreKeysOptions { get; set; }
        public QlmEncryptionAlgorigthm EncryptionAlgorithm { get; set; }
        public bool ValidateOnServer { get; set; }
        public bool PublishAnalytics { get; set; }
        public bool EvaluationPerUser { get; set; }
        public bool EnableMultibyte { get; set; }
        public bool ExpiryDateRoundHoursUp { get; set; }
        public bool EnableSoapExtension { get; set; }
        public string RsaPublicKey { get; set; } = "";
        public bool EnableClientLanguageDetection { get; set; }

        /// <summary>The evaluation key shipped with the product: there is none.</summary>
        public string EvaluationLicenseKey
        {
            get { return ""; }
        }

        /// <summary>The type of the last valid key: none has been valid.</summary>
        public ELicenseType LicenseType
        {
            get { return ELicenseType.None; }
        }

        public void DefineProduct(int productID, string productName, int majorVersion, int minorVersion, string encryptionKey, string productGuid)
        {
            this.productID = productID;
            this.productName = productName ?? "";
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            this.encryptionKey = encryptionKey ?? "";
            this.productGuid = productGuid ?? "";
        }

        /// <summary>Reads the stored activation and computer keys: the store is empty.</summary>
        public bool ReadKeys(ref string activationKey, ref string computerKey)
        {
            activationKey = "";
            computerKey = "";
            return false;
        }

        /// <summary>The store keeps no key.</summary>
        public void StoreKeys(string activationKey, string computerKey)
        {
        }

        public string ValidateLicenseEx(string licenseKey, string computerID)
        {
            return Refuse(licenseKey);
        }

        public string ValidateLicenseEx3(string licenseKey, ELicenseBinding licenseBinding, bool isFloating, bool isVirtualMachineAllowed)
        {
            return Refuse(licenseKey);
        }

        private string Refuse(string licenseKey)
        {
            status = ELicenseStatus.EKeyInvalid;
            if (string.IsNullOrEmpty(licenseKey))
            {
                return "No license key was provided for " + ProductText() + ".";
            }
            return "The license key is invalid for " + ProductText() + ".";
        }

        private string ProductText()
        {
            return productName + " " + majorVersion + "." + minorVersion;
        }

        public ELicenseStatus GetStatus()
        {
            return status;
        }

        /// <summary>This computer's ID under a binding: its name, or a hash of its hardware identity.</summary>
        public string GetComputerID(ELicenseBinding licenseBinding)
        {
            if (licenseBinding == ELicenseBinding.ComputerName)
            {
                return Environment.MachineName;
            }
            string identity = Environment.MachineName;
            try
            {
                if (File.Exists("/etc/machine-id"))
                {
                    identity = File.ReadAllText("/etc/machine-id").Trim();
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(identity));
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }

        public bool IsFeatureEnabledEx(int featureSet, int featureID)
        {
            return false;
        }

        public bool PingEx(string webServiceUrl, ref string response, ref DateTime serverDateUtc)
        {
            response = NoAnswer(webServiceUrl);
            return false;
        }

        public bool ValidateLicenseOnServerEx2(string webServiceUrl, string licenseKey, string computerKey, string computerID, string computerName, bool returnNewKeyIfAvailable, ref ILicenseInfo licenseInfo, ref EServerErrorCode serverErrorCode, ref string response)
        {
            serverErrorCode = EServerErrorCode.ServerUnreachable;
            response = NoAnswer(webServiceUrl);
            return false;
        }

        public void ReactivateLicense(string webServiceUrl, string activationKey, string computerID, ref string response)
        {
            response = "";
        }

        /// <summary>Reads a server reply: without one, there is nothing to read.</summary>
        public bool ParseResults(string results, ref ILicenseInfo licenseInfo, ref string errorMessage)
        {
            errorMessage = string.IsNullOrEmpty(results) ? "The license server sent no response." : results;
            return false;
        }

        private string NoAnswer(string webServiceUrl)
        {
            string url = string.IsNullOrEmpty(webServiceUrl) ? DefaultWebServiceUrl : webServiceUrl;
            return "The license server " + url + " could not be reached.";
        }
    }
}
