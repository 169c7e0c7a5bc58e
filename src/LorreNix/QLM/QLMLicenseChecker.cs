/*
 * Pairs one product's licence settings with the checks that use them. Each CheckForLicense call
 * builds a fresh QlmLicense from QLMLicenseInformations and hands it to QLMInternal, with or
 * without the feature requirement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.QLM
{
    [System.Serializable]
    public class QLMLicenseChecker
    {
        [System.Serializable]
        public class LicenseInformations
        {
            //ProductQLM informations
            public int productID;
            public string productName;
            public int productMajorVersion;
            public int productMinorVersion;

            //QLM product keys
            public string persistanceKey;
            public string publicKey;

            public string xmlFilePath;

            /// <summary>
            /// Makes GenerateLicense use the TripleDes setup instead of the newer key options.
            /// </summary>
            public bool useOldLicenseSystem;

        }

        public LicenseInformations QLMLicenseInformations;
        
        public bool CheckForLicense(List<QLMFeatures.QLMFeature> enabledFeatures, bool verbose)
        {
            return QLMInternal.IsLicenceValid(QLMInternal.GenerateLicense(QLMLicenseInformations), enabledFeatures, verbose);
        }

        public bool CheckForLicense()
        {
            return QLMInternal.IsLicenceValid(QLMInternal.GenerateLicense(QLMLicenseInformations));
        }

    }
}
