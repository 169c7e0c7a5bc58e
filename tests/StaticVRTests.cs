// The force plates (StaticVR) in the menu scene, read through their stand-in
// (stubs/devices/kforce_plates.py: two pseudo-terminals linked as /dev/ttyUSB<n>): finding and
// reading the plates, the inputs, the tare and settings, the panels; then the rules: frames split
// across reads, name matching, the smoothing window, the minimal weight and 2 kg thresholds, the
// MotionVR model factor.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using LorreNix.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    public class StaticVRTests : Host, IDisposable
    {
        /// <summary>
        /// Reflection flags for the private instance members the tests read or call: the search
        /// thread, CompareName and the reader's tick fields.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// Saved before the constructor changes XDG_DATA_HOME, so Dispose can put the process
        /// environment back.
        /// </summary>
        readonly string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly string data;
        /// <summary>
        /// Every Python process a test starts and every port link they create, so Dispose can stop
        /// each one and delete links left behind.
        /// </summary>
        readonly List<Process> processes = new List<Process>();
        readonly List<string> links = new List<string>();
        /// <summary>
        /// Set by StartPlates: the loads file the script reads and the two port paths it prints.
        /// </summary>
        string loads, leftPort, rightPort;

        static StaticVR_Inputs In => StaticVR_Manager.Input;

        /// <summary>
        /// CallerFilePath supplies the path of this source file, so the devices folder is found
        /// beside the tests rather than from the working directory.
        /// </summary>
        static string Devices([CallerFilePath] string file = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "stubs", "devices"));

        public StaticVRTests()
        {
            // ProgramFinder's data folder falls back to LocalApplicationData/../LocalLow/Solvira/GPData.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "share"));
            // The folder must exist for the data path built from it to resolve.
            Directory.CreateDirectory(Path.Combine(Dir, "share"));
            // The same data folder by its direct path; the tests write and read the settings files
            // here.
            data = Path.Combine(Dir, "LocalLow", "Solvira", "GPData");
            Directory.CreateDirectory(data);
        }

        void IDisposable.Dispose()
        {
            // A search under way ends (aborted) before its ports' devices go.
            var search = StaticVRManager == null ? null : (Thread)typeof(StaticVR_Manager).GetField("_searchingThread", Private).GetValue(StaticVRManager);
            Quit();
            // Waits at most 5 s; when no manager exists the thread is null and the wait is
            // skipped.
            search?.Join(5000);
            // Stops each script, then removes any port link the script didn't remove on exit.
            processes.ForEach(Stop);
            foreach (string link in links) if (File.Exists(link)) File.Delete(link);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            Dispose();
        }

        /// <summary>
        /// Sends SIGTERM through the kill command so the script can exit and clean up, then waits 3
        /// s and force-kills if it is still running; a process that already exited gets no signal.
        /// </summary>
        static void Stop(Process p)
        {
            if (!p.HasExited) Process.Start("kill", "-TERM " + p.Id).WaitForExit();
            if (!p.WaitForExit(3000)) p.Kill();
        }

        /// <summary>Application.Quit: OnApplicationQuit stops the threads and closes the ports.</summary>
        static void Quit()
        {
            // Does nothing once the engine has stopped, so a test that already quit isn't quit
            // again in Dispose.
            if (!Engine.Running) return;
            Application.Quit();
            Engine.Step(1);
        }

        /// <summary>Starts the plate stand-in with the loads (kg: FL FR RL RR) of each plate.</summary>
        void StartPlates(string left, string right)
        {
            // Every call uses the same loads.txt in Dir, so a second StartPlates in one test
            // rewrites it.
            loads = Path.Combine(Dir, "loads.txt");
            SetLoads(left, right);
            // The script gets the loads file and prints two lines, left then right, whose second
            // space-separated word is the port path.
            var p = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Devices(), "kforce_plates.py") + "\" --file \"" + loads + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            processes.Add(p);
            // ReadLine blocks until the script reports, so the ports exist before the scene loads;
            // the paths are kept for cleanup.
            leftPort = p.StandardOutput.ReadLine().Split(' ')[1];
            rightPort = p.StandardOutput.ReadLine().Split(' ')[1];
            links.Add(leftPort);
            links.Add(rightPort);
        }

        /// <summary>
        /// One line per side, 'left' or 'right' followed by four kg values; the tests change it
        /// mid-run and the readings follow.
        /// </summary>
        void SetLoads(string left, string right) => File.WriteAllText(loads, "left " + left + "\nright " + right + "\n");

        /// <summary>The settings name the stand-in's ports (swapped: the names decide the sides),
        /// so they are tried first, before any other serial port.</summary>
        void NamePorts() => File.WriteAllText(Path.Combine(data, "StaticVR.settings"),
            "{\"leftCOMPortName\":\"" + rightPort + "\",\"rightCOMPortName\":\"" + leftPort + "\",\"minimalWeight\":5}");

        static void Menu()
        {
            RegisterBehindLicence();
            Engine.LoadScene(MenuIndex);
        }

        /// <summary>Frames in real time (the plates' threads and the smoothing run on the clock).</summary>
        static bool Until(Func<bool> done, double seconds = 6)
        {
            // Each round checks the condition, runs one frame and sleeps 15 ms so the reader
            // threads get real time; it gives up with false once the time is over.
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Engine.Step(1);
                Thread.Sleep(15);
            }
            return true;
        }

        /// <summary>
        /// Waits until both plates are reading.
        /// </summary>
        static bool Reading() => Until(() => StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.AllPlatformsReading);
        /// <summary>
        /// Waits until the smoothed total is within 0.01 kg of the given weight, 50 for the usual
        /// 20 + 30 kg.
        /// </summary>
        static bool Settled(float total) => Until(() => Math.Abs(In.GetTotalWeight(true) - total) < 0.01f);

        /// <summary>
        /// Sends a pointer click to the target's object through the current EventSystem, as a press
        /// on the button would.
        /// </summary>
        static void Click(Component target) =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        [Fact]
        public void PlatesAreFoundByNameReadAndClosedOnQuit()
        {
            // Left 6 + 6 + 4 + 4 = 20 kg, right 9 + 9 + 6 + 6 = 30 kg.
            StartPlates("6 6 4 4", "9 9 6 6");
            NamePorts();
            Menu();
            // Read right after the load, before any frame has run.
            Assert.Equal(StaticVR_Manager.PlatformState.Inactive, StaticVR_Manager.GetState());
            Engine.Step(1);
            Assert.True(StaticVR_Manager.IsActive());   // the controller activated the manager

            Assert.True(Reading());
            // The messages are keyed by port path; each port ends on the side the plate reports
            // even though the settings list them the other way round.
            Assert.Equal("Left platform found!", StaticVRManager.portsState[leftPort]);
            Assert.Equal("Right platform found!", StaticVRManager.portsState[rightPort]);
            // Raw, unsmoothed values, checked once the first one is nonzero.
            Assert.True(Until(() => In.GetLeftFrontLeftWeight(false) > 0));
            Assert.Equal(new[] { 6f, 6f, 4f, 4f }, new[] { In.GetLeftFrontLeftWeight(false), In.GetLeftFrontRightWeight(false), In.GetLeftRearLeftWeight(false), In.GetLeftRearRightWeight(false) });
            Assert.Equal(new[] { 9f, 9f, 6f, 6f }, new[] { In.GetRightFrontLeftWeight(false), In.GetRightFrontRightWeight(false), In.GetRightRearLeftWeight(false), In.GetRightRearRightWeight(false) });

            // Unplugged: the readers fail, close their ports and the search starts again.
            Stop(processes[0]);
            // Stopping the script removes both of its port links.
            Assert.False(File.Exists(leftPort) || File.Exists(rightPort));
            // Within 3 s both readers have failed and the state falls back to Active while the
            // search runs again.
            Assert.True(Until(() => StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.Active, 3));
            Assert.True(Logged(">>> Closed port " + leftPort) && Logged(">>> Closed port " + rightPort));
            // New ports are made by a new script, and the running search finds them.
            StartPlates("6 6 4 4", "9 9 6 6");   // plugged in again: found again
            Assert.True(Reading());

            Quit();
            Assert.False(Engine.Running);
            // The settings are written on quit and read back here with JsonUtility.
            var saved = JsonUtility.FromJson<StaticVR_UserSettings>(File.ReadAllText(Path.Combine(data, "StaticVR.settings")));
            Assert.Equal(leftPort, saved.leftCOMPortName);   // the sides as the names told them
            Assert.Equal(rightPort, saved.rightCOMPortName);
        }

        [Fact]
        public void InputsGiveWeightsCentresAxisLeanAndAnalysis()
        {
            StartPlates("6 6 4 4", "9 9 6 6");   // 20 kg left, 30 kg right, 60 % on the front
            NamePorts();
            Menu();
            Assert.True(Reading());
            Assert.True(Settled(50));

            Assert.Equal(20f, In.GetLeftWeight(true), 3);
            Assert.Equal(30f, In.GetRightWeight(true), 3);
            // Percentages are fractions: 20/50 = 0.4 and 30/50 = 0.6.
            Assert.Equal(0.4f, In.GetLeftPercentage(true), 3);
            Assert.Equal(0.6f, In.GetRightPercentage(true), 3);
            // Front share: (6 + 6 + 9 + 9) / 50 = 0.6.
            Assert.Equal(0.6f, In.GetFrontPercentage(true), 3);
            Assert.Equal(0.4f, In.GetRearPercentage(true), 3);
            // Each plate's centre y is its own front share: 12/20 and 18/30, both 0.6.
            Assert.Equal(0.6f, In.GetLeftCenterOfPressure(true).y, 4);
            Assert.Equal(0.6f, In.GetRigthCenterOfPressure(true).y, 4);
            // Size 123 x 238, 183 between the centres: the halves' centres at 61.5/306 and 244.5/306.
            float x = (61.5f / 306 * 20 + 244.5f / 306 * 30) / 50;
            // Worked: x = (0.201 · 20 + 0.799 · 30) / 50 ≈ 0.560.
            Assert.Equal(x, In.GetGlobalCenterOfPressure(true).x, 4);
            Vector2 axis = In.GetAxis(true);
            // The axis maps the 0..1 centre to -1..1: 2 · 0.560 - 1 ≈ 0.120 across, and 2 · 0.6 -
            // 1 = 0.2 forward.
            Assert.Equal(2 * x - 1, axis.x, 4);
            Assert.Equal(0.2f, axis.y, 4);

            // Feet mode's lean: the same centre over the sensor area, through the patient's height.
            Vector2 area = PlatformDimensions.sensorArea, single = PlatformDimensions.singleSensorsCenters;
            Vector2 cop = PlatformInputHandler.GetCOP();
            // k is a sensor centre's share of the area's width; the expected x weights the left
            // plate at k/2 and the right at 1 - k/2 before the same -1..1 mapping.
            float k = single.x / area.x;
            Assert.Equal((k / 2 * 20 + (1 - k / 2) * 30) / 50 * 2 - 1, cop.x, 4);
            Assert.Equal(0.2f, cop.y, 4);
            // The angles are asin of the centre's offset over the height 170 times the constant
            // 0.5527, in degrees: half the width for x, and a y offset of 0.1 of the area's depth
            // plus 0.14 of the sensor spacing.
            Vector2 lean = PlatformInputHandler.GetLeanAngles(170);
            Assert.Equal(Mathf.Asin(cop.x / 2 * area.x / (170 * 0.5527f)) * Mathf.Rad2Deg, lean.x, 3);
            Assert.Equal(Mathf.Asin((0.1f * area.y + 0.14f * single.y) / (170 * 0.5527f)) * Mathf.Rad2Deg, lean.y, 3);

            // Sensitivity multiplies the axis at once: 2 doubles about 0.120 to 0.239.
            StaticVRManager.sensitivity = 2;
            Assert.Equal(2 * (2 * x - 1), In.GetAxis(true).x, 4);
            Engine.Step(1);
            // At sensitivity 2 the axis y is 0.4, so one frame gives that amplitude.
            Assert.Equal(0.4f, StaticVRManager.staticVR_Analysis.movementAmplitude.y, 3);   // from 0 before the plates read

            // Reset starts the analysis afresh: no direction changes are kept from before it.
            StaticVR_Analysis analysis = StaticVRManager.staticVR_Analysis;
            // Alternating signs give direction changes in both axes, so the frequency becomes
            // nonzero.
            foreach (float v in new[] { 1f, -1f, 1f, -1f }) analysis.AddNewPosition(new Vector2(v, v));
            Assert.NotEqual(0f, analysis.movementFrequency.x);
            analysis.Reset();
            // After Reset a single position gives zero frequency in both axes.
            analysis.AddNewPosition(Vector2.one);
            Assert.Equal(Vector2.zero, analysis.movementFrequency);
        }

        [Fact]
        public void TareKeepsItsBaselinesAcrossRunsInTheDataFolder()
        {
            // The data folder is the XDG_DATA_HOME set in the constructor joined with a relative
            // path, left unnormalized.
            Assert.Equal(Path.Combine(Dir, "share") + "/../LocalLow/Solvira/GPData", ProgramFinder.GetSolviraDataFolder());
            StartPlates("6 6 4 4", "9 9 6 6");
            NamePorts();
            Menu();
            // The menu's load has written the model file with 'staticvr'.
            Assert.Equal("staticvr", File.ReadAllText(Path.Combine(data, "StaticVRModel.settings")));
            Assert.True(Reading());
            Assert.True(Settled(50));

            // Tare takes the current readings as baselines, so the total drops to 0 and the right
            // plate's front-left 9 kg is saved to the tare file.
            Click(StaticVRSubTareButton);
            Assert.Equal(0f, In.GetTotalWeight(true), 3);
            Assert.Contains("\"value_FrontLeft\":9.0", File.ReadAllText(Path.Combine(data, "StaticVR_Tare.settings")));
            Quit();

            // Restart: the settings name the ports only; the tare's baselines come back.
            NamePorts();
            // A reset and a fresh menu load act as a new run of the program.
            Engine.Reset();
            Menu();
            Assert.True(Reading());
            Assert.Equal(9f, StaticVRManager.userSettings.RightBaseline.value_FrontLeft, 3);
            // The same loads minus the restored baselines give 0.
            Assert.True(Settled(0));
            SetLoads("11 11 4 4", "9 9 6 6");   // 10 kg more on the left front
            Assert.True(Settled(10));
            // Left front is both front sensors: (11 + 11) - (6 + 6) = 10 kg.
            Assert.Equal(10f, In.GetLeftFrontWeight(true), 3);
            Quit();

            // A damaged settings file gives the defaults, with the tare's baselines.
            File.WriteAllText(Path.Combine(data, "StaticVR.settings"), "{damaged");
            Engine.Reset();
            Menu();
            // activeOnStart is cleared before the first frame so no search starts; only the loaded
            // settings are checked.
            StaticVRController.activeOnStart = false;
            Engine.Step(1);
            // Defaults: empty port name and a 5 kg minimal weight, with the left baseline 6 taken
            // from the tare file.
            Assert.Equal("", StaticVRManager.userSettings.leftCOMPortName);
            Assert.Equal(5f, StaticVRManager.userSettings.minimalWeight);
            Assert.Equal(6f, StaticVRManager.userSettings.LeftBaseline.value_FrontLeft, 3);
        }

        [Fact]
        public void PanelsShowStatePortsWeightsCursorsGraphsAndPopups()
        {
            StartPlates("6 6 4 4", "9 9 6 6");
            NamePorts();
            Menu();
            // One frame so the panel has drawn before any plate reads.
            Engine.Step(1);
            StaticVR_UIManager ui = StaticVRPanel;
            Assert.Equal("Model : StaticVR", ui.Text_selectedModel.text);
            Assert.True(ui.PopUpDisconnected.activeSelf);       // not reading yet
            Assert.False(ui.graphicsGameObjects[0].activeSelf);   // developer options off
            // These flags let the graphs and the port states show once data arrives.
            PlatformGlobalSettings.developerOptionsEnabled = PlatformGlobalSettings.developerOption_GraphicsEnabled = PlatformGlobalSettings.developerOption_PortStatesEnabled = true;

            // The drawer opens over a second with the StaticVR tab shown.
            Assert.False(MainPlatformPanel.settingsPanel.gameObject.activeSelf);
            // The button is not interactable while the drawer moves, so waiting for it waits out
            // the animation.
            Click(MainPlatformPanel.openOrCloseButton);
            Assert.True(Until(() => MainPlatformPanel.openOrCloseButtonPanel.interactable, 3));
            Assert.Equal(Vector2.zero, MainPlatformPanel.settingsPanel.anchoredPosition);
            Assert.True(ui.mainPanel.activeInHierarchy);

            Assert.True(Reading());
            Assert.True(Settled(50));
            // The text refreshes after the readings, so it is waited for up to 2 s.
            Assert.True(Until(() => ui.Text_TotalWeight.text == "Total weight:\n50.0kg", 2));
            Assert.Equal("State: Running", ui.TextPlatformState.text);
            Assert.Equal(Color.green, ui.TextPlatformState.color);
            Assert.False(ui.ButtonPlatformState.gameObject.activeSelf);
            // Left weight and share with one decimal each: 20.0 kg and 40.0 %.
            Assert.Equal("20.0\n40.0%", ui.Text_LeftWeight.text);
            Assert.Contains(" - " + leftPort + ": Left platform found!", ui.Text_PortsState.text);
            Assert.Equal("Total weight:\n50.0kg", StaticVRSubPanel.Text_TotalWeight.text);
            Assert.False(ui.PopUpDisconnected.activeSelf);
            // The left cursor is anchored at the left plate's centre, (0.5, 0.6).
            Assert.Equal(new Vector2(0.5f, 0.6f), ui.Cursor_Left.anchorMin);
            Assert.Equal(In.GetGlobalCenterOfPressure(false), StaticVRSubPanel.Cursor_Global.anchorMax);
            Assert.True(ui.graphicsGameObjects[0].activeSelf);
            // The newest point of lineRendererRaw_AP is 0.5 + 0.2 / 2 = 0.6: the -1..1 axis mapped
            // to 0..1.
            Assert.Equal(0.5f + 0.2f / 2, ui.lineRendererRaw_AP.Points[ui.lineRendererRaw_AP.Points.Length - 1].y, 3);

            // Moving the sliders sets the manager's values with no frame needed.
            ui.Slider_Smoothness.value = 0.3f;
            ui.Slider_Sensitivity.value = 1.5f;
            Assert.Equal(0.3f, StaticVRManager.smoothingTime);
            Assert.Equal(1.5f, StaticVRManager.sensitivity);

            // Hovering the raw data label shows its help panel after a frame; leaving hides it
            // again.
            ExecuteEvents.Execute(ui.Text_RawData.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Engine.Step(1);
            Assert.True(ui.informationPanel.gameObject.activeSelf);
            Assert.Equal("Raw data", ui.informationPanelTitle.text);
            ExecuteEvents.Execute(ui.Text_RawData.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            Engine.Step(1);
            Assert.False(ui.informationPanel.gameObject.activeSelf);

            Click(StaticVRTareButton);
            // Left now carries 8 + 8 + 7 + 7 = 30 kg, 10 more than the 20 just tared away.
            SetLoads("8 8 7 7", "9 9 6 6");   // 10 kg on the tared plates: inconsistent
            Assert.True(Until(() => ui.PopUpTare.activeSelf, 3));

            // A second click closes the drawer, which hides the settings panel when done.
            Click(MainPlatformPanel.openOrCloseButton);
            Assert.True(Until(() => !MainPlatformPanel.settingsPanel.gameObject.activeSelf, 3));
        }

        [Fact]
        public void DrawerSetsUpWithoutAMotionPlatformManager()
        {
            // A fresh player's scene holding the force plates and their drawer, built by the
            // example's own builder, and no MotionVR_Manager.
            LorreNix.PlatformPackage.MotionVR.MotionVR_Manager.instance = null;
            // StaticVRObjects is private, so it is invoked by reflection to build the scene
            // registered and loaded as index 0.
            Engine.RegisterScene("Plates", () => typeof(Example.Scenes).GetMethod("StaticVRObjects", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
            Engine.LoadScene(0);
            // Two frames, after which the log must hold no NullReferenceException.
            Engine.Step(2);
            Assert.False(Logged("NullReferenceException"));
            Assert.True(MainPlatformPanel.openOrCloseButton.gameObject.activeSelf);
            Assert.False(MainPlatformPanel.headers[1].gameObject.activeSelf);   // no MotionVR tab
            Assert.True(StaticVRPanel.PopUpDisconnected.activeSelf);            // not reading yet
        }

        [Fact]
        public void FramesAreParsedAcrossSplitReads()
        {
            Menu();   // the manager the reader logs through
            // With activeOnStart off the manager doesn't search or open ports, so only the plate
            // below uses the link.
            StaticVRController.activeOnStart = false;
            string link = Path.Combine(Dir, "plate");
            // A plate that, once told START_DATAFLOW, sends noise, then frames cut inside their values.
            File.WriteAllText(Path.Combine(Dir, "split.py"), @"import os, pty, sys, time, tty
m, s = pty.openpty(); tty.setraw(s); os.symlink(os.ttyname(s), sys.argv[1]); print('ready', flush=True)
while 3 not in os.read(m, 16): pass
frame = lambda kg: bytes([255, 255, 254, 0, 0]) + b''.join(int(v * 10000).to_bytes(3, 'big') for v in kg)
data = b'\x12\x34' + frame([1, 2, 3, 4]) + frame([5.5, 6.5, 7.5, 8.5]) + bytes([255, 255, 254])
for cut in (4, 9, 20, 27, len(data)):
    os.write(m, data[:cut]); data = data[cut:]; time.sleep(0.05)
time.sleep(30)
");
            // The script prints 'ready' once its link exists, so the port is opened only after
            // this ReadLine.
            var p = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Dir, "split.py") + "\" \"" + link + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            processes.Add(p);
            Assert.Equal("ready", p.StandardOutput.ReadLine());

            var plate = new KPlatePlatform();
            var port = new SerialPort(link) { ReadTimeout = 500, DtrEnable = true };
            port.Open();
            plate.SetPlatformPort(port);
            // The writes arrive cut at 4, 9, 20 and 27 bytes, so the noise, the frame starts and
            // the three-byte values all straddle reads.
            plate.StartReading();
            try
            {
                // Waits for the second frame's values.
                Assert.True(Until(() => plate.GetRawData().value_RearLeft == 5.5f, 3));
                TickInformation tick = plate.GetRawData();   // RearLeft, RearRight, FrontRight, FrontLeft
                Assert.Equal(new[] { 5.5f, 6.5f, 7.5f, 8.5f }, new[] { tick.value_RearLeft, tick.value_RearRight, tick.value_FrontRight, tick.value_FrontLeft });
            }
            finally
            {
                // The thread stops before the port closes, and finally runs this even when an
                // assertion fails.
                plate.StopReadingThread();
                plate.CloseAndClearPort();
            }
            Assert.False(port.IsOpen);
        }

        [Fact]
        public void NamesMatchOnlyTheKforcePlates()
        {
            Menu();
            StaticVRController.activeOnStart = false;
            // CompareName is private, so it is invoked through reflection on the scene's manager.
            MethodInfo compare = typeof(StaticVR_Manager).GetMethod("CompareName", Private);
            int Compare(string name) => (int)compare.Invoke(StaticVRManager, new object[] { name });
            // The codes asserted: 1 left, 2 right, 0 a name not yet all read, -1 no match.
            Assert.Equal(1, Compare("KFORCEPlateL"));
            Assert.Equal(2, Compare("\u0012KFORCEPlateR"));   // a byte left before the name
            Assert.Equal(0, Compare("KFORCEPlate"));           // not all read yet
            Assert.Equal(-1, Compare("KFORCEPlateX"));
            Assert.Equal(-1, Compare("\u00FF"));               // a frame's first byte
        }

        [Fact]
        public void SmoothingWeighsTheReadingsOfTheWindow()
        {
            Menu();
            StaticVRController.activeOnStart = false;
            var plate = new KPlatePlatform();
            // The reader's private tick list, reached by reflection so ticks of chosen ages can be
            // put in.
            var received = (List<TickInformation>)typeof(KPlatePlatform).GetField("_informationsReceived", Private).GetValue(plate);
            // A tick age seconds old with kg as its first value, which the asserts read as front
            // left, and zero on the other three.
            TickInformation Tick(float kg, double age) => new TickInformation(DateTime.Now.AddSeconds(-age), kg, 0, 0, 0);

            received.AddRange(new[] { Tick(100, 3), Tick(100, 2), Tick(10, 0.2), Tick(20, 0.1) });
            typeof(KPlatePlatform).GetField("currentTickInformation", Private).SetValue(plate, Tick(30, 0));
            // A 0.5 s window: the ticks 3 s and 2 s old fall out, 0.2 s and 0.1 s stay, and the
            // current tick joins them for three.
            StaticVRManager.smoothingTime = 0.5f;
            plate.CalculateSmoothData();
            Assert.Equal(3, received.Count);   // older than the window: dropped
            // Weights 1, 2 and 3 from oldest to newest: (10 + 40 + 90) / 6 ≈ 23.33 kg.
            Assert.Equal((1 * 10 + 2 * 20 + 3 * 30) / 6f, plate.GetSmoothedData().value_FrontLeft, 3);   // the newest weigh most

            received.Clear();
            received.AddRange(new[] { Tick(1, 3), Tick(2, 2), Tick(3, 0) });
            // Only the newest tick is inside 0.5 s, yet two remain.
            plate.RemoveOldestData(0.5f);
            Assert.Equal(2, received.Count);   // the last two are kept
        }

        [Fact]
        public void MinimalWeightAndTwoKiloThresholds()
        {
            // Left 2.1 kg, right 2 kg: 4.1 in all, under the 5 kg the settings name.
            StartPlates("1.05 1.05 0 0", "1 1 0 0");
            NamePorts();
            Menu();
            Assert.True(Reading());
            Assert.True(Settled(4.1f));   // under the 5 kg minimal weight
            // Under the minimal weight the shares and the axis all read 0.
            Assert.Equal(0f, In.GetLeftPercentage(true));
            Assert.Equal(0f, In.GetFrontPercentage(true));
            Assert.Equal(Vector2.zero, In.GetAxis(true));
            // All of the left plate's weight is on its front sensors, so its centre y is 1.
            Assert.Equal(1f, In.GetLeftCenterOfPressure(true).y, 4);   // 2.1 kg: a centre

            // Left 1.9 kg, right 10 kg: 11.9 in all, above the minimal weight.
            SetLoads("0.5 0.5 0.5 0.4", "5 5 0 0");   // 1.9 kg left: no centre there
            Assert.True(Settled(11.9f));
            // A plate under 2 kg reports the middle, (0.5, 0.5), whatever its loads.
            Assert.Equal(new Vector2(0.5f, 0.5f), In.GetLeftCenterOfPressure(true));
            Assert.Equal(1f, In.GetRigthCenterOfPressure(true).y, 4);
            // The shares still count the light plate: 1.9 / 11.9.
            Assert.Equal(1.9f / 11.9f, In.GetLeftPercentage(true), 3);
            Assert.NotEqual(Vector2.zero, In.GetAxis(true));
        }

        [Fact]
        public void MotionVRModelScalesTheAxis()
        {
            // Written before the menu loads, so the manager starts with the MotionVR model.
            File.WriteAllText(Path.Combine(data, "StaticVRModel.settings"), "MotionVR");
            StartPlates("6 6 4 4", "9 9 6 6");
            NamePorts();
            Menu();
            Assert.Equal(Model.MotionVR, StaticVRManager.CurrentPlatformModel);
            Assert.Equal(new Vector2(215, 340), StaticVR_Manager.GetPlatformsSize());
            Assert.True(Reading());
            Assert.True(Settled(50));
            Assert.Equal("Model : MotionVR", StaticVRPanel.Text_selectedModel.text);
            // 215 x 340 with 277 between the centres, scaled by 215/123 and 340/238.
            float x = (107.5f / 492 * 20 + 384.5f / 492 * 30) / 50;
            Vector2 axis = In.GetAxis(true);
            // Worked: x ≈ 0.556, 2x - 1 ≈ 0.113, times 215/123 ≈ 0.197; y is 0.2 · 340/238 ≈
            // 0.286.
            Assert.Equal((2 * x - 1) * 215 / 123, axis.x, 4);
            Assert.Equal(0.2f * 340 / 238, axis.y, 4);

            StaticVRManager.sensitivity = 5;
            // At sensitivity 5 the y would be about 1.43, so it is clamped to 1.
            Assert.Equal(1f, In.GetAxis(true).y);   // clamped

            File.WriteAllText(Path.Combine(data, "StaticVRModel.settings"), "something else");
            // Text that names neither model gives StaticVR, and the factor goes back to (1, 1).
            StaticVRManager.LoadStaticVRModel();
            Assert.Equal(Model.StaticVR, StaticVRManager.CurrentPlatformModel);
            Assert.Equal(Vector2.one, StaticVR_Manager.MotionVRFactor);
        }
    }
}
