/*
 * Finds two serial-connected pressure plates (left and right), keeps their readers running and
 * exposes their data through static accessors on one persistent instance. Each frame Update works
 * out whether both ports are ready and reading. While they are not, it counts down a 15-second
 * search window and starts a background search thread every half second, as long as no search
 * thread is running. The search thread opens the serial ports, requests each device's name and
 * gives a port to LeftPlatform or RightPlatform when its reply matches a plate name; ports saved
 * in user settings are tried first. Awake picks the platform model, which sets MotionVRFactor, and
 * OnApplicationQuit stops the threads, closes both ports and saves the settings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.IO;
using System.IO.Ports;
using UnityEngine;
using QlmLicenseLib;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_Manager : MonoBehaviour
    {
        #region Public fields
        /// <summary>
        /// Claimed by the first instance in Awake; every static accessor below returns a default,
        /// false or Inactive while this is null.
        /// </summary>
        public static StaticVR_Manager instance = null;

        /// <summary>
        /// For debug
        /// </summary>
        public bool Verbose = false;

        /// <summary>
        /// Actual selected pltform model
        /// </summary>
        public Model CurrentPlatformModel;

        /// <summary>
        /// Per-axis ratio of the MotionVR plate size to the StaticVR plate size, set by the two
        /// Select methods; it is (1,1) under the StaticVR model.
        /// </summary>
        public static Vector2 MotionVRFactor { get; private set; }

        /// <summary>
        /// If true, the information with the factor of motionVRFactor will be transferred otherwise it will be treated as if they were from the KFORCE platforms
        /// </summary>
        public bool ApplyMotionVRFactor;

        /// <summary>
        /// Is StaticVR active ?
        /// </summary>
        public bool isActive;

        /// <summary>
        /// Master switch checked first in Update, unlike isActive, which only gates searching and
        /// reading; OnApplicationQuit clears it so nothing restarts during shutdown.
        /// </summary>
        public bool activated = true;

        /// <summary>
        /// If true, popups display for user information
        /// </summary>
        public bool PopUpsActive;

        /// <summary>
        /// Time in seconds to apply changement
        /// </summary>
        public float smoothingTime = .5f;

        /// <summary>
        /// Multiplicator for information
        /// </summary>
        public float sensitivity = 1f;

        /// <summary>
        /// User settings saved in self files and loaded when application start
        /// </summary>
        public StaticVR_UserSettings userSettings = null;

        /// <summary>
        /// Update passes it a new position on every frame, even while inactive, so it has to be
        /// assigned before the first Update.
        /// </summary>
        public StaticVR_Analysis staticVR_Analysis;


        /// <summary>
        /// Recomputed at the start of every Update and read by IsPlatformsFound and
        /// IsPlatformsReading.
        /// </summary>
        private bool _platformsFound = false;
        private bool _platformsReading = false;

        /// <summary>
        /// Non-null while a search runs; the thread clears it when it ends, and Update starts a new
        /// search only when it is null.
        /// </summary>
        private Thread _searchingThread = null;
        /// <summary>
        /// Seconds left before searching gives up; refilled to 15 while both plates are found and
        /// by Activate, and reduced by frame time otherwise.
        /// </summary>
        private float _searchingTimeRemaining = 0f;

        private float _elapsedTimeSinceSearch = 0;
        /// <summary>
        /// Minimum gap in seconds between two searches started by Update.
        /// </summary>
        private float _timeBetweenSearch = .5f;

        private static StaticVR_Inputs input = null;
        /// <summary>
        /// Created on first read and then shared by every caller, including the per-frame analysis
        /// feed in Update.
        /// </summary>
        public static StaticVR_Inputs Input
        {
            get
            {
                if (input == null) input = new StaticVR_Inputs();
                return input;
            }
        }

        private KPlatePlatform _leftPlatform = null;
        /// <summary>
        /// Created on first access and never reassigned, so the search thread and Update always
        /// work on the same object.
        /// </summary>
        internal KPlatePlatform LeftPlatform
        {
            get
            {
                if (_leftPlatform == null) _leftPlatform = new KPlatePlatform();
                return _leftPlatform;
            }
        }

        private KPlatePlatform _rightPlatform = null;
        internal KPlatePlatform RightPlatform
        {
            get
            {
                if (_rightPlatform == null) _rightPlatform = new KPlatePlatform();
                return _rightPlatform;
            }
        }

        internal static Dictionary<string, SerialPort> _foundSerialPort = new Dictionary<string, SerialPort>();

        /// <summary>
        /// Port name mapped to the latest progress text, written by AddStateMessage from the search
        /// thread.
        /// </summary>
        public Dictionary<string, string> portsState = new Dictionary<string, string>();
        #endregion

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

            DontDestroyOnLoad(gameObject);
            // The model is chosen in Awake so that plate sizes and MotionVRFactor are set before
            // any Start method reads them.
            LoadStaticVRModel();
        }

        private void Start()
        {
            // The search thread reads the saved port names from this object and writes new ones
            // back to it, so it must be loaded before a search runs.
            userSettings = StaticVR_UserSettings.LoadUserSettings();
        }

        private void Update()
        {
            if (!activated) return;

            // A plate counts only when both are ready; a single found plate leaves this false and
            // searching continues.
            _platformsFound = LeftPlatform != null && LeftPlatform.IsPortReady() && RightPlatform != null && RightPlatform.IsPortReady();
            _platformsReading = _platformsFound && LeftPlatform.IsReading() && RightPlatform.IsReading();

            if (_platformsFound)
            {
                // Keeping the window full while found gives a lost plate 15 seconds to be found
                // again before searching stops.
                _searchingTimeRemaining = 15;
            }
            else
            {
                if (_searchingTimeRemaining > 0)
                {
                    _searchingTimeRemaining -= Time.deltaTime;
                }
            }

            // Once the window runs out, any running search is aborted and isActive is cleared;
            // searching resumes only after Activate is called.
            if (!_platformsFound && _searchingTimeRemaining <= 0)
            {
                StopSearchingThread();
                isActive = false;
            }

            // The timer keeps growing while a search runs, so the next search may start on the
            // first frame after the previous thread clears _searchingThread.
            _elapsedTimeSinceSearch += Time.deltaTime;
            if (isActive && !_platformsFound && _searchingThread is null && _elapsedTimeSinceSearch > _timeBetweenSearch)
            {
                _elapsedTimeSinceSearch = 0;
                SearchForPlatforms();
            }

            // Each side's reader is started on its own, and only once both ports are ready.
            if (isActive && _platformsFound && !LeftPlatform.IsReading())
            {
                if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start left reader");
                LeftPlatform.StartReading();
            }

            if (isActive && _platformsFound && !RightPlatform.IsReading())
            {
                if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start right reader");
                RightPlatform.StartReading();
            }

            // Smoothing runs on the main thread, once per frame, for each plate that is reading.
            if (isActive && _platformsFound && _leftPlatform.IsReading())
            {
                _leftPlatform.CalculateSmoothData();
            }

            if (isActive && _platformsFound && _rightPlatform.IsReading())
            {
                _rightPlatform.CalculateSmoothData();
            }

            staticVR_Analysis.AddNewPosition(Input.GetAxis(true));
        }


        /// <summary>
        /// Starts a search at once instead of waiting for Update's throttle and opens a 15-second
        /// window; nothing happens if there is no instance or it is already active.
        /// </summary>
        public static void Activate()
        {
            if (instance != null && !instance.isActive)
            {
                instance.SearchForPlatforms();
                instance.isActive = true;
                instance._searchingTimeRemaining = 15;
            }
        }

        /// <summary>
        /// Each check includes the one before it, so reading implies found, and found implies
        /// active.
        /// </summary>
        public static bool IsActive() { return instance != null && instance.isActive; }
        public static bool IsPlatformsFound() { return instance != null && instance.isActive && instance._platformsFound; }
        public static bool IsPlatformsReading() { return instance != null && instance.isActive && instance._platformsFound && instance._platformsReading; }

        /// <summary>
        /// Values rise with progress; GetState returns the furthest state reached.
        /// </summary>
        public enum PlatformState
        {
            Inactive = 0,
            Active = 1,
            LeftPlatformFound = 2,
            RightPlatformFound = 3,
            AllPlatformsFound = 4,
            LeftPlatformReading = 5,
            RightPlatformReading = 6,
            AllPlatformsReading = 7
        }

        /// <summary>
        /// returns the current state of the KFORCE platform searcher/reader
        /// </summary>
        public static PlatformState GetState()
        {
            if (instance != null && instance.isActive)
            {
                bool leftPortReady = instance.LeftPlatform.IsPortReady();
                bool rightPortReady = instance.RightPlatform.IsPortReady();
                bool allPlatformsFound = leftPortReady && rightPortReady;
                bool leftPlatformReading = leftPortReady && instance.LeftPlatform.IsReading();
                bool rightPlatformReading = rightPortReady && instance.RightPlatform.IsReading();
                bool allPlatformReading = leftPlatformReading && rightPlatformReading;

                if (allPlatformReading) return PlatformState.AllPlatformsReading;
                if (leftPlatformReading) return PlatformState.LeftPlatformReading;
                if (rightPlatformReading) return PlatformState.RightPlatformReading;

                if (allPlatformsFound) return PlatformState.AllPlatformsFound;
                if (leftPortReady) return PlatformState.LeftPlatformFound;
                if (rightPortReady) return PlatformState.RightPlatformFound;

                return PlatformState.Active;
            }
            return PlatformState.Inactive;
        }

        /// <summary>
        /// Uses the settings file in ProgramFinder's data folder when it exists: lowercased content
        /// containing "motion" selects MotionVR, anything else or a read error selects StaticVR. If
        /// there is no file, it creates one and stores the choice made from the port list. If
        /// creation fails or the folder is missing, it applies the same rule without storing it.
        /// </summary>
        public void LoadStaticVRModel()
        {
            string solviraDevPath = ProgramFinder.GetSolviraDataFolder();

            if (File.Exists(solviraDevPath + "/StaticVRModel.settings"))
            {
                try
                {
                    string fileContent = File.ReadAllText(solviraDevPath + "/StaticVRModel.settings").ToLower();
                    // The written values "motionvr" and "staticvr" map back to their models here,
                    // and an empty file selects StaticVR.
                    if (fileContent.Contains("motion"))
                        SelectMotionVRPlatformsModel();
                    else
                        SelectStaticVRPlatformsModel();
                }
                catch (System.Exception) { SelectStaticVRPlatformsModel(); }

                Debug.Log($"<color=#0BA8E8><b>[StaticVR]</b></color> Platform model loaded from {solviraDevPath}/StaticVRModel.settings");
            }
            else
            {
                if (Directory.Exists(solviraDevPath))
                {
                    // An empty file is created first, and the existence check that follows shows
                    // whether the folder accepted it.
                    FileStream f = File.Create(solviraDevPath + "/StaticVRModel.settings");
                    f?.Close();

                    if (File.Exists(solviraDevPath + "/StaticVRModel.settings"))
                    {
                        Debug.Log($"<color=#0BA8E8><b>[StaticVR]</b></color> Platform model settings created at {solviraDevPath}/StaticVRModel.settings");

                        // A serial port named COM8 decides the model; writing the choice makes
                        // later launches read it instead of checking ports again.
                        if (SerialPort.GetPortNames().Contains("COM8"))
                        {
                            File.WriteAllText(solviraDevPath + "/StaticVRModel.settings", "motionvr");
                            SelectMotionVRPlatformsModel();
                            return;
                        }
                        else
                        {
                            File.WriteAllText(solviraDevPath + "/StaticVRModel.settings", "staticvr");
                            SelectStaticVRPlatformsModel();
                            return;
                        }
                    }
                    else
                    {
                        Debug.Log($"<color=#0BA8E8><b>[StaticVR]</b></color> Can't create file at {solviraDevPath}/StaticVRModel.settings");
                    }
                }
                else
                {
                    Debug.Log($"<color=#0BA8E8><b>[StaticVR]</b></color> Can't find directory at {solviraDevPath}");
                }

                // Reached only when the file could not be created or the folder is missing,
                // because both creation branches return.
                if (SerialPort.GetPortNames().Contains("COM8"))
                {
                    SelectMotionVRPlatformsModel();
                }
                else
                {
                    SelectStaticVRPlatformsModel();
                }
            }
        }

        public void SelectStaticVRPlatformsModel()
        {
            StaticVR_ModelInfo.SetStaticVRInfo();
            CurrentPlatformModel = Model.StaticVR;
            MotionVRFactor = Vector2.one;
        }

        /// <summary>
        /// Model info is set first and the sizes are read afterwards; for example, a MotionVR plate
        /// twice as wide as a StaticVR plate gives a factor x of 2.
        /// </summary>
        public void SelectMotionVRPlatformsModel()
        {
            StaticVR_ModelInfo.SetMotionVRInfo();
            CurrentPlatformModel = Model.MotionVR;
            MotionVRFactor = new Vector2(
                StaticVR_ModelInfo.motionVRSize.x / StaticVR_ModelInfo.staticVRSize.x,
                StaticVR_ModelInfo.motionVRSize.y / StaticVR_ModelInfo.staticVRSize.y
                );
        }

        /// <summary>
        /// Both return the values of whichever model was selected last.
        /// </summary>
        public static Vector2 GetPlatformsSize() { return StaticVR_ModelInfo.Size; }
        public static Vector2 GetPlatformsGap() { return StaticVR_ModelInfo.GapBetweenCenters; }

        public static StaticVR_UserSettings GetUserSettings()
        {
            // Without an instance each call returns a new default object, not the shared settings.
            if (instance == null) return new StaticVR_UserSettings();
            return instance.userSettings;
        }
        #region Specific methods for enter data
        /// <summary>
        /// Both setters do nothing silently when there is no instance.
        /// </summary>
        public static void SetSmoothness(float value) { if (instance != null) instance.smoothingTime = value; }
        public static void SetSensitivity(float value) { if (instance != null) instance.sensitivity = value; }
        #endregion

        #region Get Data
        /// <summary>
        /// The raw and smoothed getters fall back to an empty TickInformation when there is no
        /// instance or no data, so callers never receive null.
        /// </summary>
        private static TickInformation GetLeftPlatformTickInformation_Raw()
        {
            if (instance == null) return new TickInformation();
            return instance.LeftPlatform.GetRawData() ?? new TickInformation();
        }

        private static TickInformation GetRightPlatformTickInformation_Raw()
        {
            if (instance == null) return new TickInformation();
            return instance.RightPlatform.GetRawData() ?? new TickInformation();
        }

        private static TickInformation GetLeftPlatformTickInformation_Smoothed()
        {
            if (instance == null) return new TickInformation();
            return instance.LeftPlatform.GetSmoothedData() ?? new TickInformation();
        }

        private static TickInformation GetRightPlatformTickInformation_Smoothed()
        {
            if (instance == null) return new TickInformation();
            return instance.RightPlatform.GetSmoothedData() ?? new TickInformation();
        }

        /// <summary>
        /// smooth picks the smoothed data computed in Update; otherwise the platform's raw data is
        /// returned.
        /// </summary>
        internal static TickInformation GetLeftPlatformTickInformation(bool smooth)
        {
            if (!smooth) return GetLeftPlatformTickInformation_Raw();
            else return GetLeftPlatformTickInformation_Smoothed();
        }

        internal static TickInformation GetRightPlatformTickInformation(bool smooth)
        {
            if (!smooth) return GetRightPlatformTickInformation_Raw();
            else return GetRightPlatformTickInformation_Smoothed();
        }
        #endregion

        #region Threaded methods
        /// <summary>
        /// Starts a background thread that searches for the platforms.
        /// </summary>
        private void SearchForPlatforms()
        {
            if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start searching thread");
            _searchingThread = new Thread(Thread_SearchForPlatforms);
            _searchingThread.Start();
        }

        private void StopSearchingThread()
        {
            // Copied to a local so the check and the abort use one reference even if the thread
            // clears the field at the same moment.
            Thread searchingThread = _searchingThread;
            if (searchingThread != null && searchingThread.IsAlive)
            {
                // Abort raises ThreadAbortException in the search thread, whose handler closes
                // every port not already given to a platform.
                searchingThread.Abort();
            }
            _searchingThread = null;
        }

        /// <summary>
        /// ports[i] always pairs with portNames[i], and a null entry marks a port that was skipped,
        /// failed or closed. The steps are to open, write, try the saved ports, scan the rest and
        /// then store the result.
        /// </summary>
        private void Thread_SearchForPlatforms()
        {
            string[] portNames = null;
            SerialPort[] ports = null;

            if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Close and clear ports!");
            try
            {
                portNames = SerialPort.GetPortNames();
                ports = new SerialPort[portNames.Length];

                #region Open all serial ports
                for (int i = 0; i < portNames.Length; i++)
                {
                    try
                    {
                        // A port used by the MotionVR manager, matched by the device-path name
                        // built from its COMIndex, is left unopened.
                        if (MotionVR.MotionVR_Manager.instance != null && MotionVR.MotionVR_Manager.GetUserSettings() != null && MotionVR.MotionVR_Manager.GetUserSettings().platformType != MotionVR.PlatformType.None && "\\\\.\\COM" + MotionVR.MotionVR_Manager.GetUserSettings().COMIndex == portNames[i])
                        {
                            ports[i] = null;
                            if (Verbose) Debug.Log($"[StaticVR/Thread] Can't open port {portNames[i]} : MotionVR depends of it.");
                            AddStateMessage(portNames[i], "Used by MotionVR!");
                            continue;
                        }

                        AddStateMessage(portNames[i], "Initialisation...");
                        if (Verbose) Debug.Log($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Initialization of port {portNames[i]}({i + 1}/{portNames.Length})");
                        // 9600 baud, 8 data bits, no parity and one stop bit; the 2-second
                        // timeouts make a silent device's ReadByte throw rather than block
                        // forever.
                        ports[i] = new SerialPort(portNames[i]);
                        ports[i].BaudRate = 9600;
                        ports[i].Parity = Parity.None;
                        ports[i].DataBits = 8;
                        ports[i].StopBits = StopBits.One;
                        ports[i].WriteTimeout = 2000;
                        ports[i].ReadTimeout = 2000;
                        ports[i].DtrEnable = true;

                        if (Verbose) Debug.Log($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Opening port {portNames[i]}({i + 1}/{portNames.Length})");
                        ports[i].Open();
                        AddStateMessage(portNames[i], "Opened");
                        // If Open returns but the port is not open, the entry is dropped.
                        if (ports[i] != null && !ports[i].IsOpen)
                        {
                            ports[i] = null;

                            if (Verbose) Debug.LogWarning($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't open port {portNames[i]}!");
                            AddStateMessage(portNames[i], "Opening fail!");
                        }
                        continue;
                    }
                    catch (System.Exception e)
                    {
                        // On any failure while opening, the port is closed if it did open, and the
                        // slot is nulled.
                        if (ports[i] != null && ports[i].IsOpen)
                        {
                            ports[i].DiscardInBuffer();
                            ports[i].DiscardOutBuffer();
                            ports[i].Close();

                            Debug.Log($">>> Closed port {ports[i].PortName}");
                        }

                        ports[i] = null;

                        if (Verbose) Debug.LogWarning($"<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Can't open port {portNames[i]} : {e.Message}");
                        AddStateMessage(portNames[i], "Opening fail!");
                        continue;
                    }
                }
                #endregion

                #region Write on all ports
                for (int i = 0; i < portNames.Length; i++)
                {
                    try
                    {
                        if (ports[i] != null && ports[i].IsOpen)
                        {
                            // Every open port gets STOP_DATAFLOW and then GET_NAME; the replies
                            // are read later, in SearchForPlateformName.
                            SendMessageToPort(ports[i], StaticVRByteCode.STOP_DATAFLOW);
                            SendMessageToPort(ports[i], StaticVRByteCode.GET_NAME);

                            if (Verbose) Debug.Log($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Data wrote on port {portNames[i]} {(byte)StaticVRByteCode.GET_NAME}");
                            AddStateMessage(portNames[i], "Waiting for name...");
                        }
                        else
                        {
                            if (Verbose) Debug.LogWarning($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't write on port {portNames[i]}");
                            if (ports[i] != null && ports[i].IsOpen)
                            {
                                ports[i].DiscardInBuffer();
                                ports[i].DiscardOutBuffer();
                                ports[i].Close();

                                Debug.Log($">>> Closed port {ports[i].PortName}");
                            }

                            ports[i] = null;
                            AddStateMessage(portNames[i], "Can't write on port!");
                        }
                        continue;
                    }
                    catch (System.Exception e)
                    {
                        if (ports[i] != null && ports[i].IsOpen)
                        {
                            ports[i].DiscardInBuffer();
                            ports[i].DiscardOutBuffer();
                            ports[i].Close();

                            Debug.Log($">>> Closed port {ports[i].PortName}");
                        }

                        ports[i] = null;

                        if (Verbose) Debug.LogWarning($"<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Can't write on port {portNames[i]} : {e.Message}");

                        AddStateMessage(portNames[i], "Can't write on port!");
                        continue;
                    }
                }
                #endregion

                #region Use user settings if present
                // Use user settings if present
                if (userSettings.leftCOMPortName != "" && userSettings.rightCOMPortName != "" && portNames.Contains(userSettings.leftCOMPortName) && portNames.Contains(userSettings.rightCOMPortName))
                {
                    // Null slots are skipped, so a saved port that failed to open gives -1, which
                    // the range checks below reject.
                    int leftIndex = ports.ToList().FindIndex(x => x != null && x.PortName == userSettings.leftCOMPortName);
                    int rightIndex = ports.ToList().FindIndex(x => x != null && x.PortName == userSettings.rightCOMPortName);

                    if (leftIndex >= 0 && leftIndex < ports.Length)
                    {
                        SearchForPlateformName(ref ports[leftIndex], userSettings.leftCOMPortName);
                    }

                    if (rightIndex >= 0 && rightIndex < ports.Length)
                    {
                        SearchForPlateformName(ref ports[rightIndex], userSettings.rightCOMPortName);
                    }
                }
                #endregion

                #region Read on all ports
                // Scans the remaining ports from last to first and skips ports already assigned;
                // once both plates are found, each later call closes its port and marks it
                // Cancelled.
                if (!LeftPlatform.IsPortReady() || !RightPlatform.IsPortReady())
                {
                    for (int i = portNames.Length - 1; i >= 0; i--)
                    {
                        if (LeftPlatform.IsPortReady() && LeftPlatform.GetPortName() == portNames[i])
                            continue;

                        if (RightPlatform.IsPortReady() && RightPlatform.GetPortName() == portNames[i])
                            continue;

                        SearchForPlateformName(ref ports[i], portNames[i]);
                    }
                }
                #endregion

                if (LeftPlatform.IsPortReady() && RightPlatform.IsPortReady())
                {
                    // Stores the found ports so the next search tries them first; they are saved
                    // on quit.
                    userSettings.leftCOMPortName = LeftPlatform.GetPortName();
                    userSettings.rightCOMPortName = RightPlatform.GetPortName();

                    if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Platforms found!");
                }
                else if (Verbose) Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't find platforms!");

            }
            catch (System.Threading.ThreadAbortException e)
            {
                Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Abord exception catched : " + e.Message);

                // Ports handed to a platform stay open because the platform now uses them; all
                // others are closed and marked Abort.
                for (int i = (ports?.Length ?? 0) - 1; i >= 0; i--)
                {
                    if (ports[i] != null && ports[i].IsOpen)
                    {
                        if (ports[i] == LeftPlatform.GetSerialPort() || ports[i] == RightPlatform.GetSerialPort())
                            continue;

                        ports[i].DiscardInBuffer();
                        ports[i].DiscardOutBuffer();
                        ports[i].Close();

                        Debug.Log($">>> Closed port {ports[i].PortName}");
                    }

                    ports[i] = null;

                    AddStateMessage(portNames[i], "Abort!");
                }
            }

            // Clearing this lets Update start another search after the throttle, if the plates are
            // still missing.
            _searchingThread = null;

            if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> End of searching thread.");
        }

        /// <summary>
        /// ref lets it null the caller's array slot after closing. It reads one byte at a time and
        /// checks the text with CompareName after each byte. It stops on a full left or right name,
        /// or on -1 as soon as the text cannot be part of either name. Reading continues while the
        /// result is 0, meaning the text so far is a piece of a name.
        /// </summary>
        private void SearchForPlateformName(ref SerialPort serialPort, string portName)
        {
            if (LeftPlatform.IsPortReady() && RightPlatform.IsPortReady())
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    serialPort.Close();

                    Debug.Log($">>> Closed port {serialPort.PortName}");
                }

                serialPort = null;
                AddStateMessage(portName, "Cancelled!");

                return;
            }

            if (serialPort != null && serialPort.IsOpen)
            {
                string portReadedName = "";

                int compareValue = -1;
                try
                {
                    do
                    {
                        char value = (char)serialPort.ReadByte();
                        portReadedName += value;

                        AddStateMessage(portName, "Waiting for name... " + portReadedName);
                        compareValue = CompareName(portReadedName);
                    } while (compareValue != 1 && compareValue != 2 && compareValue != -1);
                }
                catch (System.Exception e) when (!(e is ThreadAbortException))
                {
                    if (compareValue <= 0)
                    {
                        if (serialPort != null && serialPort.IsOpen)
                        {
                            serialPort.DiscardInBuffer();
                            serialPort.DiscardOutBuffer();
                            serialPort.Close();

                            Debug.Log($">>> Closed port {serialPort.PortName}");
                        }

                        serialPort = null;
                        Debug.LogWarning($"<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Can't read on port {portName} : {e.Message}");
                        AddStateMessage(portName, "Can't read on port!");

                        return;
                    }
                }

                switch (compareValue)
                {
                    // A matched port stays open and belongs to the platform from here on; only
                    // ports that do not match are closed below.
                    case 1:
                        if (Verbose) Debug.Log($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Left platform found on port {portName}");
                        {
                            LeftPlatform.SetPlatformPort(serialPort);
                            AddStateMessage(portName, "Left platform found!");
                        }
                        break;
                    case 2:
                        if (Verbose) Debug.Log($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Right platform found on port {portName}");
                        {
                            RightPlatform.SetPlatformPort(serialPort);
                            AddStateMessage(portName, "Right platform found!");
                        }
                        break;
                    default:
                        if (Verbose) Debug.Log($"<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Names doesn't match on port {portName} : " + portReadedName);

                        if (serialPort != null && serialPort.IsOpen)
                        {
                            serialPort.DiscardInBuffer();
                            serialPort.DiscardOutBuffer();
                            serialPort.Close();

                            Debug.Log($">>> Closed port {serialPort.PortName}");
                        }

                        serialPort = null;
                        AddStateMessage(portName, $"Names doesn't match : {portReadedName}");
                        break;
                }
            }

            return;
        }

        /// <summary>
        /// if name corresponds to a name of a Kforce
        /// </summary>
        /// <returns>Returns 0 if half name, 1 if Left name, 2 if Right name, -1 if wrong</returns>
        private int CompareName(string name)
        {
            if (name.Contains("KFORCEPlateL")) return 1;
            if (name.Contains("KFORCEPlateR")) return 2;
            if (("KFORCEPlateL".Contains(name)) || ("KFORCEPlateR".Contains(name))) return 0;
            return -1;
        }

        /// <summary>
        /// Overwrites the message for a known port and adds an entry for a new one.
        /// </summary>
        private void AddStateMessage(string name, string message)
        {
            if (portsState.ContainsKey(name))
                portsState[name] = message;
            else
                portsState.Add(name, message);
        }

        internal static void SendMessageToPort(SerialPort serialPort, StaticVRByteCode message)
        {
            SendMessageToPort(serialPort, (byte)message);
        }

        /// <summary>
        /// Sends the message as a single byte and skips the write when the port is null or closed.
        /// </summary>
        internal static void SendMessageToPort(SerialPort serialPort, byte message)
        {
            byte[] msg = new byte[] { message };
            if (serialPort != null && serialPort.IsOpen)
            {
                if (instance.Verbose) Debug.Log($"Write data to port {serialPort.PortName} : 0x{message.ToString("X2")}");
                serialPort.Write(msg, 0, 1);
            }
        }
        #endregion

        /// <summary>
        /// The order matters: activated is cleared first so Update cannot restart anything, the
        /// threads are stopped before their ports are closed, and the settings are saved last so
        /// they include any port names stored by the search.
        /// </summary>
        private void OnApplicationQuit()
        {
            activated = false;
            StopSearchingThread();

            LeftPlatform.StopReadingThread();
            RightPlatform.StopReadingThread();

            LeftPlatform.CloseAndClearPort();
            RightPlatform.CloseAndClearPort();

            StaticVR_UserSettings.SaveUserSettings();
        }
    }
}
