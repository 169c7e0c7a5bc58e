/*
 * Holds developer-option flags behind one shared instance, and each specific option counts only
 * while the master developerOptionsEnabled flag is also set.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    public class GlobalSettings : MonoBehaviour
    {
        private static GlobalSettings instance;
        public static GlobalSettings Instance
        {
            get {
                // Falls back to the first GlobalSettings found in the scene, then to a new
                // GameObject carrying one, and caches whichever it got.
                return instance
                    ?? (instance = FindObjectOfType<GlobalSettings>()
                    ?? Instantiate<GlobalSettings>());
            }
            set => instance = value;
        }
 
        public bool developerOptionsEnabled = false;
        public bool developerOption_GraphicsEnabled = false;
        public bool developerOption_PortStatesEnabled = false;
        
        private static T Instantiate<T> (Transform parent = null) where T: Component
        {
            // The name is "Generated_" plus the type's full name, e.g.
            // Generated_LorreNix.PlatformPackage.GlobalSettings; a null parent leaves it at the
            // scene root.
            GameObject go = new GameObject()
            {
                name = "Generated_" + typeof(T).ToString()
            };
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }
        
        private void Awake()
        {
            // Each Awake overwrites the cached instance, so the most recently awakened component
            // wins.
            instance = this;
        }

        public bool IsGraphicsEnabled()
        {
            return (developerOptionsEnabled && developerOption_GraphicsEnabled); 
        } 
        
        public bool IsPortStatesEnabled()
        {
            return (developerOptionsEnabled && developerOption_PortStatesEnabled); 
        }
    }
}
