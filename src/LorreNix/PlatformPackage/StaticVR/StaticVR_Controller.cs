/*
 * Registers one component as the shared instance. When activeOnStart is set, a coroutine waits
 * until the end of the first frame and then calls StaticVR_Manager.Activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_Controller : MonoBehaviour
    {
        public static StaticVR_Controller instance;

        public bool activeOnStart = true;

        public static StaticVR_Inputs Input => StaticVR_Manager.Input;

        private void Awake()
        {
            // The first registered component is kept. A later duplicate leaves instance unchanged
            // and stays alive.
            if (instance == null || instance == this)
            {
                instance = this;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            if (activeOnStart)
            {
                StartCoroutine(DelayedStart());
            }
        }

        IEnumerator DelayedStart()
        {
            yield return new WaitForEndOfFrame();

            StaticVR_Manager.Activate();
        }
    }
}
