using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// <br>Simple VR driving example</br>
    /// <br>Allows simple connection between VR and platform</br>
    /// </summary>
    public class MotionVR_Controller : MonoBehaviour
    {
        /// <summary>
        /// <br /> Current instance of MotionVR_Controller
        /// </br> User can use this attribute to access controller class functions
        /// </summary>
        public static MotionVR_Controller instance;

        /// <summary>
        /// <br /> The transform taken as input to drive the simulator
        /// </br> Generaly a transform of the main camera
        /// </summary>
        public Transform targetTransform;

        /// <summary>
        /// <br /> The centered 3-D position of the simulator
        /// </br> This position is used to convert transform's position to an height
        /// </summary>
        public Vector3 basePosition;

        /// <summary>
        /// <br /> Disables or enables platform use immediately
        /// </br> Generaly used to change the 'active' state of the platform
        /// </summary>
        public bool activeOnStart = true;

        /// <summary>
        /// <br /> Bool to enable or disable usage of custom vector3 state as input
        /// </br> Usefull when user is willing to give a simple script input
        /// </summary>
        public bool useCustomLogicalModifier = false;

        /// <summary>
        /// <br /> Enables or disable the use of a center of motion for the platform simulator
        /// </br> This will make use basePosition as center for the simulator
        /// </summary>
        public bool useBasePosition = true;

        /// <summary>
        /// Custom LogicalModifiers used as input
        /// </summary>
        public LogicalModifiers customLogicalModifiers = null;

        /// <summary>
        /// The LogicalModifiers currently used by the system
        /// </summary>
        private LogicalModifiers _currentLogicalModifiers = null;

        private void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
            }
        }

        private void Start()
        {
            if (activeOnStart)
            {
                //Initialize VR System connection
                MotionVR_Manager.Activate();
            }
        }

        private void Update()
        {
            //Separation of modifiers providers
            if (useCustomLogicalModifier)
            {
                _currentLogicalModifiers = GetCustomModifiers();
            }
            else
            {
                _currentLogicalModifiers = GetModifiersFromTransfrom();
            }

            MotionVR_Manager.SetLogicalModifier(_currentLogicalModifiers);
        }

        /// <summary>
        /// Get the LogicalModifiers based on the VR target transform
        /// </summary>
        /// <returns></returns>
        public LogicalModifiers GetModifiersFromTransfrom()
        {
            return MotionVR_Utility.TransformToLogicalModifiers(targetTransform, basePosition);
        }

        /// <summary>
        /// Get the LogicalModifiers based on the custom one provided by the user
        /// </summary>
        /// <returns></returns>
        public LogicalModifiers GetCustomModifiers()
        {
            return customLogicalModifiers;
        }

        /// <summary>
        /// Get wanted LogicalModifiers  (Transform-based or Custom modifiers)
        /// </summary>
        /// <returns></returns>
        public LogicalModifiers GetWantedModifiers()
        {
            if (useCustomLogicalModifier) return GetCustomModifiers();

            return GetModifiersFromTransfrom();
        }

        /// <summary>
        /// Get currently used LogicalModifiers provided by MotionVR_Manager
        /// </summary>
        /// <returns></returns>
        public LogicalModifiers GetCurrentModifiers()
        {
            return MotionVR_Manager.GetModifiers();
        }

        /// <summary>
        /// Send custom modifiers to use as LogicalMdifier for the platform using this controller
        /// </summary>
        /// <param name="modifiers"></param>
        public void SendCustomModifiers(LogicalModifiers modifiers)
        {
            useCustomLogicalModifier = true;
            customLogicalModifiers = modifiers;
        }

        /// <summary>
        /// Stat using provided target transform as modifiers provider
        /// </summary>
        public void StopUsingCustomModifiers()
        {
            useCustomLogicalModifier = false;
        }

        /// <summary>
        /// Start the scene and make sure that the MotionVR_System has been initialized before
        /// </summary>
        /// <param name="sceneIndex"></param>
        public void StartButton(int sceneIndex)
        {
            StartCoroutine(WaitForMotionVRInit(sceneIndex));
        }

        /// <summary>
        /// Wait for the init process
        /// </summary>
        /// <param name="sceneIndex"></param>
        /// <returns></returns>
        private IEnumerator WaitForMotionVRInit(int sceneIndex)
        {
            //Wait until the platform is initialized
            if (MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetCurrentSystem().isPlatformConnected)
                yield return new WaitUntil(() => MotionVR_Manager.GetCurrentSystem().isPlatformInitialized);

            SceneManager.LoadScene(sceneIndex);
        }

        private void OnDrawGizmos()
        {
            if (targetTransform == null) return;
            Gizmos.color = Color.cyan;

            float coeff = 0.5f;
            GizmosDrawVerticalArrowPart(3, 2, 1, 2, 2, coeff);
            GizmosDrawVerticalArrowPart(3, -2, -1, 2, 2, coeff);
            GizmosDrawHorizontalArrowPart(3, 2, 1, 2, 2, coeff);
            GizmosDrawHorizontalArrowPart(3, -2, -1, 2, 2, coeff);

            float epsilon = 0.05f;
            GizmosDrawHorizontalArrowPart(3 - epsilon, 2 - 2 * epsilon, 1 - epsilon, 2 - 2 * epsilon, 2 - epsilon, coeff);
            GizmosDrawHorizontalArrowPart(3 - epsilon, -2 + 2 * epsilon, -1 + epsilon, 2 - 2 * epsilon, 2 - epsilon, coeff);
        }

        private void GizmosDrawVerticalArrowPart(float lengthFront, float heightArrow, float heightBody, float lengthArrow, float lengthBack, float coefficient = 1)
        {
            Vector3 a = targetTransform.position + targetTransform.forward * lengthFront * coefficient;
            Vector3 b = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.up * heightArrow * coefficient;
            Vector3 c = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.up * heightBody * coefficient;
            Vector3 d = targetTransform.position + targetTransform.forward * -lengthBack * coefficient + targetTransform.up * heightBody * coefficient;
            Vector3 e = targetTransform.position + targetTransform.forward * -lengthBack * coefficient;

            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, c);
            Gizmos.DrawLine(c, d);
            Gizmos.DrawLine(d, e);
        }

        private void GizmosDrawHorizontalArrowPart(float lengthFront, float heightArrow, float heightBody, float lengthArrow, float lengthBack, float coefficient = 1)
        {
            Vector3 a = targetTransform.position + targetTransform.forward * lengthFront * coefficient;
            Vector3 b = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.right * heightArrow * coefficient;
            Vector3 c = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.right * heightBody * coefficient;
            Vector3 d = targetTransform.position + targetTransform.forward * -lengthBack * coefficient + targetTransform.right * heightBody * coefficient;
            Vector3 e = targetTransform.position + targetTransform.forward * -lengthBack * coefficient;

            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, c);
            Gizmos.DrawLine(c, d);
            Gizmos.DrawLine(d, e);
        }
    }
}
