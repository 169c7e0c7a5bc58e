/*
 * Holds the fixed catalogue of licence features the application knows. Each entry is identified by
 * a feature set number and a feature ID within that set. QLMLicenseManager matches its string list
 * of enabled features against each entry's ID and passes the matching entries on to the licence
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.QLM
{
    [System.Serializable]
    public class QLMFeatures
    {
        [System.Serializable]
        public class QLMFeature
        {
            /// <summary>
            /// Text key used for that matching; for example, set 3 and ID 4 give "FeatureID_3_4".
            /// </summary>
            public string ID
            {
                get { return "FeatureID_" + featureSet + "_" + featureID; }
            }

            public int featureSet;
            public int featureID;

            public string name;

            /// <summary>
            /// The first argument is stored as featureSet.
            /// </summary>
            public QLMFeature(int groupID, int featureID, string name)
            {
                this.featureSet = groupID;
                this.featureID = featureID;
                this.name = name;
            }
        }

        /// <summary>
        /// Builds a new list on every call. Within a set the IDs are distinct powers of two (1, 2,
        /// 4, ...), and the same name can appear in different sets under different keys.
        /// </summary>
        public static List<QLMFeature> GetAllFeaturesList()
        {
            List <QLMFeatures.QLMFeature> featList = new List<QLMFeatures.QLMFeature>();

            #region Features

            //Featureset 0
            featList.Add(new QLMFeatures.QLMFeature(0, 1, "Starter"));
            featList.Add(new QLMFeatures.QLMFeature(0, 2, "Advanced"));
            featList.Add(new QLMFeatures.QLMFeature(0, 4, "Elite"));

            //Featureset 1
            featList.Add(new QLMFeatures.QLMFeature(1, 1, "Balance"));
            featList.Add(new QLMFeatures.QLMFeature(1, 2, "Physio"));

            //Featureset 2
            featList.Add(new QLMFeatures.QLMFeature(2, 1, "Balance"));
            featList.Add(new QLMFeatures.QLMFeature(2, 2, "Physio"));
            featList.Add(new QLMFeatures.QLMFeature(2, 4, "Prilato"));

            //Featureset 3
            featList.Add(new QLMFeatures.QLMFeature(3, 1, "PsychoVR"));
            featList.Add(new QLMFeatures.QLMFeature(3, 2, "StaticVR"));
            featList.Add(new QLMFeatures.QLMFeature(3, 4, "MotionVR"));
            featList.Add(new QLMFeatures.QLMFeature(3, 8, "CinetoVR"));
            featList.Add(new QLMFeatures.QLMFeature(3, 16, "AVD"));
            featList.Add(new QLMFeatures.QLMFeature(3, 32, "VOR"));
            #endregion Features

            return featList;
        }
        
    }
}
