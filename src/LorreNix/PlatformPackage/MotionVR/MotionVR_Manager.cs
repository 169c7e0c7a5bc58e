using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// Motion VR Manager
    /// -----------------
    /// 
    /// This class is used to centralize all platform.
    /// Depending of the PlatformType, it will empower the appropriate value of all global factors to update the data send to the good platform.
    /// 
    /// </summary>
    /// 
    public class MotionVR_Manager : MonoBehaviour
    {
        /// <summary>
        /// Singleton instance of MotionVR_Manager
        /// </summary>
        public static MotionVR_Manager instance;

        /// <summary>
        /// Bool used to enable or disable the script
        /// </summary>
        [HideInInspector]
        public bool isActive = false;

        /// <summary>
        /// Bool used to know if the platform is parked or not
        /// </summary>
        [HideInInspector]
        public bool isParked = false;

        /// <summary>
        /// Bool used to know if the platform is centered or not
        /// </summary>
        [HideInInspector]
        public bool isCentered = false;

        /// <summary>
        /// Bool used to know if the platform is emergency stopped or not
        /// </summary>
        [HideInInspector]
        public bool isInEmergencyStop = false;

        /// <summary>
        /// Script containing all User Settings
        /// </summary>
        public MotionVR_UserSettings userSettings;

        /// <summary>
        /// Motion System PS 2RM 150 platform instance
        /// </summary>
        [Header("Platforms systems")]
        public MotionVR_System_PS_2RM_150 motionVR_System_PS_2RM_150;

        /// <summary>
        /// Motion System PS 3TM 1000 platform instance
        /// </summary>
        public MotionVR_System_PS_3TM_1000 motionVR_System_PS_3TM_1000;

        /// <summary>
        /// ProSimu P5+ platform instance
        /// </summary>
        public MotionVR_System_P5MP motionVR_System_P5MP;

        /// <summary>
        /// Script containing all global factors, which will be multiplicated by SET functions from MotionVR library
        /// </summary>
        [Header("Globals options")]
        public MotionVR_Factors motionVR_Factors;

        /// <summary>
        /// Script containing all flexible mode settings
        /// </summary>
        [SerializeField]
        private MotionVR_FlexibleMode _motionVR_FlexibleMode;
        public MotionVR_FlexibleMode FlexibleMode { get { if(_motionVR_FlexibleMode == null) { _motionVR_FlexibleMode = new MotionVR_FlexibleMode(); } return _motionVR_FlexibleMode; } set { _motionVR_FlexibleMode = value; } }

        /// <summary>
        /// Bool used to know if SET functions from MotionVR library are expected to be called in this script
        /// </summary>
        public bool isManuallyControlled = false;

        /// <summary>
        /// Logical modifiers currently sent to the platform
        /// </summary>
        private LogicalModifiers _currentLogicalModifiers;

        /// <summary>
        /// Logical modifiers wanted
        /// </summary>
        private LogicalModifiers _wantedLogicalModifiers;

        /// <summary>
        /// Logical modifiers overrided by a coroutine
        /// </summary>
        private LogicalModifiers _overridedLogicalModifiers;

        /// <summary>
        /// Bool used to know if platform movements are overrided by a coroutine
        /// </summary>
        public bool isOverrided;

        /// <summary>
        /// Function called when the MotionVR_Manager will wake up
        /// </summary>
        private void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(this.gameObject); //keep the MotionVR_Manager persistent throughout scenes
        }

        /// <summary>
        /// Function called when the MotionVR_Manager is created
        /// </summary>
        private void Start()
        {
            //Refresh User Settings
            userSettings = MotionVR_UserSettings.LoadUserSettings();

            //Reset all bools values
            isActive = false;
            isParked = false;
            isCentered = false;
            isInEmergencyStop = false;
            isManuallyControlled = false;
            motionVR_System_P5MP.isPlatformConnected = false;
            motionVR_System_P5MP.isPlatformInitialized = false;
            motionVR_System_P5MP.isPlatformInitializing = false;
            motionVR_System_P5MP.isPlatformStarted = false;
        }

        public static bool IsCurrentSystemValid()
        {
            return instance != null && MotionVR_UserSettings.GetPlatformType() != PlatformType.None;
        }

        /// <summary>
        /// Function used to empower the data relatively to the current platform
        /// </summary>
        /// <returns>Current MotionVR System</returns>
        public static MotionVR_System GetCurrentSystem()
        {
            if (instance == null)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetCurrentSystem: Invalid MotionVR_Manager instance");
                return null;
            }

            PlatformType currentSystem = MotionVR_UserSettings.GetPlatformType();

            switch (currentSystem)
            {
                case PlatformType.MotionSystem_PS_2RM_150:
                    return instance.motionVR_System_PS_2RM_150;

                case PlatformType.MotionSystem_PS_3TM_1000:
                    return instance.motionVR_System_PS_3TM_1000;

                case PlatformType.ProSimu_P5MP:
                    return instance.motionVR_System_P5MP;

                default:
                    Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetCurrentSystem: Unknown platform: " + MotionVR_UserSettings.GetPlatformType());
                    return null;
            }
        }

        /// <summary>
        /// Function used to retrieve current platform settings
        /// </summary>
        /// <returns>Current platform settings</returns>
        public static MotionVR_Settings GetCurrentSettings()
        {
            if (GetCurrentSystem() == null)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetCurrentSettings: Invalid motionVR_System");
                return null;
            }

            return GetCurrentSystem().motionVR_Settings;
        }

        /// <summary>
        /// Function to get user settings
        /// </summary>
        /// <returns>User settings</returns>
        public static MotionVR_UserSettings GetUserSettings()
        {
            if (instance == null)
            {
                return new MotionVR_UserSettings(); // Return default user settings
            }
            else
            {
                return instance.userSettings;
            }
        }

        public static MotionVR_Factors GetCurrentFactors()
        {
            return instance == null ? null : instance.motionVR_Factors;
        }

        public static LogicalModifiers GetModifiers()
        {
            return instance == null ? new LogicalModifiers(0, 0, 0) : instance._currentLogicalModifiers ?? new LogicalModifiers(0, 0, 0);
        }

        public static LogicalModifiers GetModifiersFromInput()
        {
            float up = Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.JoystickButton5) ? 1f : 0f;
            float down = Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.JoystickButton4) ? 1f : 0f;

            return new LogicalModifiers(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), up - down);
        }

        public static LogicalModifiers GetFactorizedLogicalModifier()
        {
            return instance == null ? new LogicalModifiers(0, 0, 0) : MotionVR_Utility.ApplyFactorsToLogicalModifiers(GetModifiers(), instance.motionVR_Factors);
        }

        /// <summary>
        /// Function to start the current platform from external code
        /// </summary>
        public static void Activate()
        {
            if (instance != null && !instance.isActive && instance.activated)
            {
                instance.StartCurrentPlatform();
            }
        }

        /// <summary>
        /// Function to set the logical modifier of the platform movement
        /// </summary>
        /// <param name="logicalModifiers">Logical modifiers wanted</param>
        public static void SetLogicalModifier(LogicalModifiers logicalModifiers)
        {
            if (instance != null && IsCurrentSystemValid())
            {
                instance._wantedLogicalModifiers = logicalModifiers;
                LogicalModifiers modifiersMixed = MotionVR_Utility.GetLogicalModifiersMixed(
                    GetCurrentSystem().isPlatformInitialized && !GetCurrentSystem().isPlatformInitializing,
                    instance.isInEmergencyStop,
                    instance.isOverrided,
                    instance.FlexibleMode.isFlexibleModeEnable,
                    instance.isManuallyControlled,
                    instance._currentLogicalModifiers,
                    instance._overridedLogicalModifiers,
                    ref instance._wantedLogicalModifiers,
                    instance.FlexibleMode.applyFactorsOnFlexibleModeOnly,
                    instance.FlexibleMode.allowFlexibleModeMixAnteroPosterior,
                    instance.FlexibleMode.percentageFlexibleModeMixAnteroPosterior,
                    instance.FlexibleMode.allowFlexibleModeMixMedioLateral,
                    instance.FlexibleMode.percentageFlexibleModeMixMedioLateral);

                if (modifiersMixed != null)
                {
                    GetCurrentSystem().SendModifierToPlatform(modifiersMixed);
                    instance._currentLogicalModifiers = modifiersMixed;
                }
            }
        }

        /// <summary>
        /// Function called to start the current platform
        /// </summary>
        private void StartCurrentPlatform()
        {
            if (!IsCurrentSystemValid())
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't start the platform : Current platform set to None.");
                return;
            }

            StartCoroutine(GetCurrentSystem().StartPlatform());
        }

        /// <summary>
        /// Function to move the platform to its park position
        /// </summary>
        internal static void SetToParkPosition()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance._GoToParkPosition());
            }
        }

        /// <summary>
        /// Function to move the platform to its regular position
        /// </summary>
        internal static void SetToRegularPosition()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance._GoToRegularPosition());
            }
        }

        /// <summary>
        /// Function to move the platform to its centered position
        /// </summary>
        internal static void SetToCenteredPosition()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance._GoToCenteredPosition());
            }
        }

        /// <summary>
        /// Coroutine to move the platform to its park position
        /// </summary>
        /// <returns></returns>
        private IEnumerator _GoToParkPosition()
        {            
            LogicalModifiers origin = isOverrided ? _overridedLogicalModifiers : _currentLogicalModifiers;
            if (origin == null) origin = new LogicalModifiers(0, 0, 0);

            LogicalModifiers destination = new LogicalModifiers(0, 0, -1f);

            isOverrided = true;
            isCentered = false;

            for (float time = 0f; time < 3f; time += Time.deltaTime)
            {
                _overridedLogicalModifiers = LogicalModifiers.Lerp(origin, destination, (time / 3f));
                yield return new WaitForEndOfFrame();
            }
            _overridedLogicalModifiers = destination;
            
            // In case the coroutine didn't reach the end a second time :
            yield return new WaitForEndOfFrame();

            isParked = true;
        }

        /// <summary>
        /// Coroutine to move the platform to its centered position
        /// </summary>
        /// <returns></returns>
        private IEnumerator _GoToCenteredPosition()
        {            
            LogicalModifiers origin = isOverrided ? _overridedLogicalModifiers : _currentLogicalModifiers;
            if (origin == null) origin = new LogicalModifiers(0, 0, 0);

            LogicalModifiers destination = new LogicalModifiers(0, 0, 0);

            isOverrided = true;
            isParked = false;

            for (float time = 0f; time < 3f; time += Time.deltaTime)
            {
                _overridedLogicalModifiers = LogicalModifiers.Lerp(origin, destination, (time / 3f));
                yield return new WaitForEndOfFrame();
            }
            _overridedLogicalModifiers = destination;
            
            // In case the coroutine didn't reach the end a second time :
            yield return new WaitForEndOfFrame();

            isCentered = true;
        }

        /// <summary>
        /// Coroutine to move the platform to its regular position
        /// </summary>
        /// <returns></returns>
        private IEnumerator _GoToRegularPosition()
        {
            LogicalModifiers origin = isOverrided ? _overridedLogicalModifiers : _currentLogicalModifiers;
            if (origin == null) origin = new LogicalModifiers(0, 0, 0);

            isOverrided = true;
            isParked = false;
            isCentered = false;

            LogicalModifiers destination = _wantedLogicalModifiers;
            if (destination == null) destination = new LogicalModifiers(0, 0, 0);

            for (float time = 0f; time < 3f; time += Time.deltaTime)
            {
                _overridedLogicalModifiers = LogicalModifiers.Lerp(origin, destination, (time / 3f));
                yield return new WaitForEndOfFrame();
            }
            _overridedLogicalModifiers = destination;

            // In case the coroutine didn't reach the end a second time :
            yield return new WaitForEndOfFrame();

            isOverrided = false;
        }

        /// <summary>
        /// Function called when the application must quit
        /// </summary>
        private void OnApplicationQuit()
        {
            MotionVR_System system = IsCurrentSystemValid() ? GetCurrentSystem() : null;
            if (system != null && system.isPlatformConnected && system.isPlatformInitialized)
            {
                Application.CancelQuit();
            }

            if (isActive && system != null)
            {
                StartCoroutine(system.StopPlatform(true));
            }
        }

        public bool activated = true;
    }
}
