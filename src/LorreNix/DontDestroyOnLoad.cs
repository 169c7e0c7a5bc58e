/*
 * Keeps the first instance of this component alive across scene loads and destroys the game object
 * of any later duplicate, so only one copy survives.
 */
using UnityEngine;

namespace LorreNix
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        // Private
        private static DontDestroyOnLoad _thisInstance;

        private void Awake()
        {
            if (_thisInstance == null)
            {
                _thisInstance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);
        }
    }
}
