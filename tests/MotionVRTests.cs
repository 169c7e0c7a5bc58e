// The motion platform (MotionVR) in the menu scene: the P5MP driven through its stand-in
// (stubs/devices/p5mp_platform.py, a pseudo-terminal linked at \\.\COM<n> in the working directory),
// the start waiting for the initialisation, the presets, the panels and the emergency stop; then
// the rules: frames and CRC, factor clamps and sides, the mix order, no platform configured.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    /// <summary>
    /// Drives the motion platform against a python3 script that speaks the P5MP serial protocol and
    /// prints each state change on its own line. Each test writes its own settings before loading
    /// the menu scene. Dispose closes any port a test left open, stops the script and restores
    /// XDG_DATA_HOME.
    /// </summary>
    public class MotionVRTests : Host, IDisposable
    {
        /// <summary>
        /// COM index written into the settings and passed to the script, which also names the link
        /// file after it (see Link).
        /// </summary>
        const int Com = 7;
        /// <summary>
        /// The line the script prints when all four cylinders sit at their rest position; the tests
        /// compare it with the latest printed line.
        /// </summary>
        const string Centre = "cylinders 40959 40959 40959 40959";
        /// <summary>
        /// Read once at construction, before the constructor overrides the variable, so Dispose can
        /// put it back; a null value there removes the variable again.
        /// </summary>
        readonly string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly string settingsFile;
        /// <summary>
        /// Every stdout line of the script, appended on the process's output thread; each read and
        /// write goes through lock(received) because the test thread polls it at the same time.
        /// </summary>
        readonly List<string> received = new List<string>();
        Process standIn;

        /// <summary>
        /// On a Unix file system the backslashes are ordinary name characters, so this names a file
        /// inside Dir, not a device path; StopStandIn deletes it and the first test checks that it
        /// is gone.
        /// </summary>
        string Link => Path.Combine(Dir, @"\\.\COM" + Com);

        public MotionVRTests()
        {
            // ProgramFinder's data folder falls back to LocalApplicationData/../LocalLow/Solvira/GPData.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "share"));
            // Both folders have to exist before Start writes settingsFile, since File.WriteAllText
            // does not create directories.
            Directory.CreateDirectory(Path.Combine(Dir, "share"));
            string data = Path.Combine(Dir, "LocalLow", "Solvira", "GPData");
            Directory.CreateDirectory(data);
            settingsFile = Path.Combine(data, "MotionVR.settings");
        }

        /// <summary>
        /// Order matters here: the port is closed before the script is stopped and its link
        /// deleted, and the variable is restored last.
        /// </summary>
        void IDisposable.Dispose()
        {
            // The manager can outlive a test's scene, so its P5MP system may still hold an open
            // port. Reflection reads the private _serialPort field, and ?. skips the Close when no
            // port was ever opened, as with COM 0.
            if (MotionVR_Manager.instance != null)   // the port a test left open
                (typeof(MotionVR_System_P5MP).GetField("_serialPort", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MotionVR_Manager.instance.motionVR_System_P5MP) as SerialPort)?.Close();
            StopStandIn();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            // Binds to the inherited Dispose, not to this explicit interface implementation, so it
            // does not recurse.
            Dispose();
        }

        /// <summary>
        /// Settings go in as JSON with the enum's integer value, e.g. Start(type, 0) writes
        /// {"COMIndex":0,"platformType":N}. They are written before the menu scene loads so the
        /// platform starts from them. Two frames then let the scene start the platform.
        /// </summary>
        void Start(PlatformType type, int com = Com)
        {
            File.WriteAllText(settingsFile, "{\"COMIndex\":" + com + ",\"platformType\":" + (int)type + "}");
            RegisterBehindLicence();
            Engine.LoadScene(MenuIndex);
            Engine.Step(2);
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path, so the script is found at
        /// ../stubs/devices relative to tests/ wherever the run starts.
        /// </summary>
        void StartStandIn([CallerFilePath] string here = "")
        {
            string script = Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "devices", "p5mp_platform.py");
            standIn = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {Com} --dir \"{Dir}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // A null Data marks the end of the stream and is skipped.
            standIn.OutputDataReceived += (s, e) => { if (e.Data != null) lock (received) received.Add(e.Data); };
            standIn.BeginOutputReadLine();
            // The first printed line is taken as the sign that the script is ready; the test fails
            // after 5 s of real time without one.
            Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Count > 0; }, 5000), "the stand-in did not start");
        }

        void StopStandIn()
        {
            // Lets the test call this itself and Dispose call it again afterwards.
            if (standIn == null) return;
            // Sends SIGTERM first and waits only for the kill command; after that the script gets
            // 3 s to exit before Kill.
            if (!standIn.HasExited) Process.Start("kill", "-TERM " + standIn.Id).WaitForExit();
            if (!standIn.WaitForExit(3000)) standIn.Kill();
            standIn.WaitForExit();
            standIn = null;
            // File.Delete does not throw when the link is already gone.
            File.Delete(Link);
        }

        /// <summary>Waits (real time) until the stand-in printed the line.</summary>
        bool Printed(string line) => SpinWait.SpinUntil(() => { lock (received) return received.Contains(line); }, 3000);

        /// <summary>Waits (real time) until the stand-in's last line, the platform's state (it prints
        /// only changes), is the line.</summary>
        bool Holds(string line) => SpinWait.SpinUntil(() => { lock (received) return received[received.Count - 1] == line; }, 3000);

        /// <summary>
        /// Compares to four decimal places, so float rounding in products like 0.8 × 0.75 does not
        /// fail; actual needs at least as many entries as expected.
        /// </summary>
        static void Near(float[] expected, params float[] actual)
        {
            for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], actual[i], 4);
        }

        static MotionVR_System Platform => MotionVR_Manager.GetCurrentSystem();

        /// <summary>
        /// ExecuteEvents calls the click handlers on that object directly, with no raycast, so no
        /// rendering or pointer position is involved.
        /// </summary>
        static void Click(Component button) =>
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        /// <summary>Opens the platform drawer on its MotionVR tab.</summary>
        static void OpenMotionVRTab()
        {
            Click(MainPlatformPanel.openOrCloseButton);
            // Header 1 is the MotionVR tab; one frame lets the panel activate before the check.
            Click(MainPlatformPanel.headers[1]);
            Engine.Step();
            Assert.True(MotionVRPanel.mainPanel.activeInHierarchy);
        }

        /// <summary>
        /// Two frames let the sent values pass through the mix and reach the port before the
        /// script's output is checked.
        /// </summary>
        static void Send(float pitch, float roll, float heave)
        {
            MotionVRController.SendCustomModifiers(new LogicalModifiers(pitch, roll, heave));
            Engine.Step(2);
        }

        /// <summary>
        /// Full run: connect, wait for initialisation, move each axis, then quit while the platform
        /// lowers.
        /// </summary>
        [Fact]
        public void DrivesTheP5MPThroughItsStandInAndLowersItOnQuit()
        {
            StartStandIn();
            Start(PlatformType.ProSimu_P5MP);
            // Right after the scene loads the port is open but initialisation is still running,
            // and the start blocker covers the start button.
            Assert.True(Platform.isPlatformConnected && Platform.isPlatformInitializing);
            Assert.True(MotionVRStartBlocker.content.activeSelf);
            Assert.True(Engine.StepUntil(() => Platform.isPlatformInitialized, 6f));
            OpenMotionVRTab();
            Assert.False(MotionVRStartBlocker.content.activeSelf);
            Assert.Equal("State: Connected", MotionVRPanel.TextPlatformState.text);
            // Printed searches the whole history because the init line has already been followed
            // by others; Holds looks only at the latest state.
            Assert.True(Printed("init power cap 65535"));
            Assert.True(Holds(Centre));

            Send(0.5f, 0, 0);
            // Pitch 0.5 moves cylinders 1–2 one way and 3–4 the other, while roll −0.5 below pairs
            // 2–3 against 1–4.
            Assert.True(Holds("cylinders 28766 28766 53153 53153"));
            Send(0, -0.5f, 0);
            Assert.True(Holds("cylinders 53153 28766 28766 53153"));
            // Heave 1 stretches every cylinder to its stroke (20): 65535, cut to the 95 % security band.
            Send(0, 0, 1);
            Assert.True(Holds("cylinders 63896 63896 63896 63896"));
            Send(0, 0, -1);
            // Heave −1 gives the same line as the parked pose in PresetsBlendOverThreeSeconds.
            Assert.True(Holds("cylinders 16384 16384 16384 16384"));
            Send(1, 0, 1);
            // Pitch 1 together with heave 1 brings cylinders 1–2 back to the rest value while 3–4
            // stay at the top of the band.
            Assert.True(Holds("cylinders 40959 40959 63896 63896"));
            Send(0, 0, 0);
            Assert.True(Holds(Centre));

            // Quit: cancelled while the platform lowers over 5 s, then the program ends.
            float quitAt = Time.time;
            // The quit is held back: two frames later the engine still runs and the initialisation
            // pop-up shows the shutdown header.
            Application.Quit();
            Engine.Step(2);
            Assert.True(Engine.Running);
            Assert.True(MotionVRPanel.PopUpInitialization.activeSelf);
            Assert.Equal("Platform shutdown", MotionVRPanel.Text_PopUpInitializationHeader.text);
            Assert.True(Engine.StepUntil(() => !Engine.Running, 7f));
            // The quit completes between 5 and 5.2 s of game time, so the lowering alone decides
            // when the program ends.
            Assert.InRange(Time.time - quitAt, 5f, 5.2f);
            Assert.True(Holds("cylinders 1638 1638 1638 1638"));
            // The script prints lines starting with "bad frame" for frames it rejects; none may
            // appear over the whole run.
            lock (received) Assert.DoesNotContain(received, l => l.StartsWith("bad frame"));
            Assert.False(Platform.isPlatformConnected);

            StopStandIn();
            // After the script stops, no link file for this COM index is left in Dir.
            Assert.Empty(Directory.GetFiles(Dir, "*COM" + Com));
        }

        /// <summary>
        /// Pressing start during initialisation defers the scene change: the menu stays active
        /// until initialisation ends, and the game scene follows two frames later.
        /// </summary>
        [Fact]
        public void StartWaitsForTheInitialisationThenLoadsTheScene()
        {
            StartStandIn();
            Start(PlatformType.ProSimu_P5MP);
            MotionVRController.StartButton(GameIndex);
            Engine.StepUntil(() => Platform.isPlatformInitialized, 6f);
            Assert.Equal(MenuIndex, SceneManager.GetActiveScene().buildIndex);
            Engine.Step(2);
            Assert.Equal(GameIndex, SceneManager.GetActiveScene().buildIndex);
            // The manager survives the scene load and stays active.
            Assert.True(MotionVR_Manager.instance != null && MotionVR_Manager.instance.isActive);
        }

        /// <summary>
        /// Park, centred and regular presets each blend the modifiers to their target over the
        /// steps shown, and every preset button is locked while one is blending.
        /// </summary>
        [Fact]
        public void PresetsBlendOverThreeSeconds()
        {
            StartStandIn();
            Start(PlatformType.ProSimu_P5MP);
            Engine.StepUntil(() => Platform.isPlatformInitialized, 6f);
            OpenMotionVRTab();
            Send(0.5f, 0, 0);

            Click(MotionVRParkButton);
            Engine.Step(90);
            LogicalModifiers half = MotionVR_Manager.GetModifiers();
            // Midway, pitch is halfway from the sent 0.5 toward 0 and heave halfway from 0 toward
            // −1, so the parked pose is pitch 0, heave −1.
            Assert.InRange(half.Pitch, 0.24f, 0.26f);
            Assert.InRange(half.Heave, -0.51f, -0.49f);
            Assert.False(MotionVRParkButton.interactable || MotionVRCenteredButton.interactable || MotionVRRegularButton.interactable);
            // 90 + 95 frames runs past the end of the blend; after that the current preset's
            // button stays disabled and the other two are enabled again.
            Engine.Step(95);
            Assert.True(MotionVR_Manager.instance.isParked);
            Assert.True(Holds("cylinders 16384 16384 16384 16384"));
            Assert.False(MotionVRParkButton.interactable);
            Assert.True(MotionVRCenteredButton.interactable && MotionVRRegularButton.interactable);

            Click(MotionVRCenteredButton);
            Engine.Step(185);
            Assert.True(MotionVR_Manager.instance.isCentered && !MotionVR_Manager.instance.isParked);
            Assert.True(Holds(Centre));
            Assert.False(MotionVRCenteredButton.interactable);

            Click(MotionVRRegularButton);
            Engine.Step(185);
            Assert.False(MotionVR_Manager.instance.isOverrided);
            // Regular returns to the last sent modifiers: the same cylinders as pitch 0.5 in the
            // first test.
            Assert.True(Holds("cylinders 28766 28766 53153 53153"));
            Assert.True(MotionVRParkButton.interactable && MotionVRCenteredButton.interactable);
            Assert.False(MotionVRRegularButton.interactable);
        }

        /// <summary>
        /// Runs without a port, COM 0, to check that the panels and the mix work from settings and
        /// input alone.
        /// </summary>
        [Fact]
        public void PanelsFollowTheFactorsTheModifiersAndTheEmergencyStop()
        {
            Start(PlatformType.ProSimu_P5MP, com: 0);
            // COM 0 cannot be opened, so the state stays "Not started" and the search button is
            // offered.
            Assert.True(Logged("Can't open port 0"));
            OpenMotionVRTab();
            Assert.Equal("State: Not started", MotionVRPanel.TextPlatformState.text);
            Assert.True(MotionVRSearchButton.gameObject.activeSelf);

            MotionVRPanel.SliderGlobal.value = 0.5f;
            // The global slider sets all six factors to 0.5 first; the front slider then overrides
            // front alone, giving 0.2 and 0.5 × 5.
            MotionVRPanel.SliderFront.value = 0.2f;
            Engine.Step();
            MotionVR_Factors factors = MotionVR_Manager.GetCurrentFactors();
            Near(new[] { 0.2f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f }, factors.Factor_Front, factors.Factor_Rear, factors.Factor_Left, factors.Factor_Right, factors.Factor_Up, factors.Factor_Down);
            Assert.Equal(0.5f, MotionVRSubPanel.SliderGlobal.value);
            Assert.Equal("20%", MotionVRPanel.TextFrontFeedback.text);
            Assert.Equal("Front: 20%", MotionVRPanel.TextFrontPreview.text);
            Assert.Equal(61, MotionVRFeedback.area2Axis.Points.Length);
            Assert.Equal(new Vector2(0.75f, 0.5f), MotionVRFeedback.area2Axis.Points[0]);   // right factor 0.5
            Assert.Equal(0.5f, MotionVRFeedback.area1AxisTop.normalizedValue, 3);

            // Sub panel preset: from 0.5 to 1 over max(1 s, 3 × 0.5 s).
            Click(MotionVRAmplitudePresets[3]);
            // With the blend length from the comment above, 3 × 0.5 = 1.5 s; 45 steps land inside
            // it, with Up between 0.7 and 0.8 and the front slider locked, and 50 more steps
            // finish it.
            Engine.Step(45);
            Assert.InRange(factors.Factor_Up, 0.7f, 0.8f);
            Assert.False(MotionVRPanel.SliderFront.interactable);
            Engine.Step(50);
            Assert.Equal(1f, factors.Factor_Front);
            Assert.True(MotionVRPanel.SliderFront.interactable);

            // The platform counts as initialised without its port: the modifiers still mix. The
            // head feeds them (5° down is half the pitch amplitude) until custom ones are sent.
            MenuHead.localRotation = Quaternion.Euler(5, 0, 0);
            Engine.Step();
            Assert.Equal(0.5f, MotionVR_Manager.GetModifiers().Pitch, 3);
            // Custom modifiers replace the head input from here on.
            Send(0.5f, -0.25f, 0);
            Engine.Step();
            // With factors back at 1, pitch 0.5 shows as 5.0, half of the 10.0 ° front maximum,
            // and roll −0.25 shows as 2.5 on the left.
            Assert.Equal("5.0", MotionVRFeedback.informationFrontValue.text);
            Assert.Equal("2.5", MotionVRFeedback.informationLeftValue.text);
            Assert.Equal("10.0 °", MotionVRFeedback.informationFrontMax.text);
            Assert.Equal(new Vector2(0.375f, 0.75f), MotionVRFeedback.cursor2Axis.anchorMin);

            Assert.True(MotionVRStopButton.gameObject.activeSelf);
            Assert.False(MotionVRRestartButton.gameObject.activeSelf);
            Click(MotionVRStopButton);
            Engine.Step();
            Assert.False(MotionVRStopButton.gameObject.activeSelf);
            Assert.True(MotionVRRestartButton.gameObject.activeSelf && MotionVREmergency.emergencyPopUp.activeSelf);
            // While stopped, new modifiers are not taken: the pitch stays at the 0.5 sent before
            // the stop until Restart is clicked, and then the −1 applies.
            Send(-1, 0, 0);
            Assert.Equal(0.5f, MotionVR_Manager.GetModifiers().Pitch);
            Click(MotionVRRestartButton);
            Engine.Step();
            Assert.True(MotionVRStopButton.gameObject.activeSelf);
            Assert.False(MotionVRRestartButton.gameObject.activeSelf || MotionVREmergency.emergencyPopUp.activeSelf);
            Assert.Equal(-1f, MotionVR_Manager.GetModifiers().Pitch);

            // Manual control: the arrows' axes and the keypad's plus drive the platform.
            Click(MotionVRPanel.ToggleManuallyControlled);
            // In manual mode the Vertical axis −0.4 gives the pitch directly, and the keypad plus
            // gives heave 1.
            Input.SetAxis("Vertical", -0.4f);
            Input.Press(KeyCode.KeypadPlus);
            Engine.Step();
            Assert.Equal(-0.4f, MotionVR_Manager.GetModifiers().Pitch, 4);
            Assert.Equal(1f, MotionVR_Manager.GetModifiers().Heave);

            // Hovering the settings information icon, not clicking it, opens the information
            // panel.
            ExecuteEvents.Execute(MotionVRPanel.settingsInformations.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Engine.Step();
            Assert.True(MotionVRPanel.informationPanel.gameObject.activeSelf);
            Assert.Equal("Movement settings", MotionVRPanel.informationPanelTitle.text);
        }

        /// <summary>
        /// The CRC takes bytes written as space-separated hex pairs. 31C3 is the well-known check
        /// value of CRC-16/XMODEM for its standard nine-byte check input, and empty input leaves
        /// the zero initial value.
        /// </summary>
        [Fact]
        public void FramesCarryTheXmodemCrc()
        {
            Assert.Equal("31C3", MotionVR_System_P5MP.Get_CRC_16_CCITT_XMODEM("31 32 33 34 35 36 37 38 39"));
            Assert.Equal("0000", MotionVR_System_P5MP.Get_CRC_16_CCITT_XMODEM(""));
        }

        /// <summary>
        /// The setters clamp each factor to 0–1: 1.5 → 1, −0.5 → 0, 2 → 1.
        /// </summary>
        [Fact]
        public void FactorsClampAndApplyToTheirSide()
        {
            var factors = new MotionVR_Factors { factor_Front = 1.5f, factor_Rear = -0.5f, factor_Left = 0.25f, factor_Right = 0.75f, factor_Up = 0.5f, factor_Down = 2f };
            Near(new[] { 1f, 0f, 0.25f, 0.75f, 0.5f, 1f }, factors.Factor_Front, factors.Factor_Rear, factors.Factor_Left, factors.Factor_Right, factors.Factor_Up, factors.Factor_Down);

            // Each sign uses its own side's factor. Forward gives pitch 0.8 × front 1 = 0.8, roll
            // 0.8 × right 0.75 = 0.6 and heave 0.8 × up 0.5 = 0.4. Backward gives −0.8 × rear 0 =
            // 0, −0.8 × left 0.25 = −0.2 and −0.8 × down 1 = −0.8.
            LogicalModifiers forward = MotionVR_Utility.ApplyFactorsToLogicalModifiers(new LogicalModifiers(0.8f, 0.8f, 0.8f), factors);
            LogicalModifiers back = MotionVR_Utility.ApplyFactorsToLogicalModifiers(new LogicalModifiers(-0.8f, -0.8f, -0.8f), factors);
            Near(new[] { 0.8f, 0.6f, 0.4f }, forward.Pitch, forward.Roll, forward.Heave);
            Near(new[] { 0f, -0.2f, -0.8f }, back.Pitch, back.Roll, back.Heave);
            // The LogicalModifiers constructor clamps too: pitch 3 becomes 1.
            Assert.Equal(1f, new LogicalModifiers(3f, 0, 0).Pitch);

            Start(PlatformType.None);
            // No platform is needed to push factors onto the sliders, which show the clamped
            // values; Top and Bottom stand for Up and Down.
            MotionVRFactorSettings.ValuesToInterface(factors);
            Near(new[] { 1f, 0f, 0.25f, 0.75f, 0.5f, 1f }, MotionVRPanel.SliderFront.value, MotionVRPanel.SliderRear.value, MotionVRPanel.SliderLeft.value, MotionVRPanel.SliderRight.value, MotionVRPanel.SliderTop.value, MotionVRPanel.SliderBottom.value);
        }

        /// <summary>
        /// Each flag, when set, wins over all the later sources in the mix; the front factor 0.5
        /// shows where factors apply.
        /// </summary>
        [Fact]
        public void MixGivesEmergencyThenOverrideThenManualThenFlexibleThenWanted()
        {
            Start(PlatformType.None);
            var factors = MotionVR_Manager.GetCurrentFactors();
            factors.Factor_Front = 0.5f;
            LogicalModifiers current = new LogicalModifiers(0.1f, 0, 0), overrided = new LogicalModifiers(0.2f, 0, 0);
            // current is what the platform holds (0.1), overrided is a preset's value (0.2) and
            // wanted is the game's request (0.8); 0.25 is the blend weight used when mixAP is set.
            LogicalModifiers Mix(bool initialised, bool emergency, bool overriding, bool flexible, bool manual, bool factorsOnFlexibleOnly = false, bool mixAP = false)
            {
                var wanted = new LogicalModifiers(0.8f, 0, 0);
                return MotionVR_Utility.GetLogicalModifiersMixed(initialised, emergency, overriding, flexible, manual, current, overrided, ref wanted, factorsOnFlexibleOnly, mixAP, 0.25f, false, 0.5f);
            }
            // Before initialisation there is nothing to mix, whatever the other flags say.
            Assert.Null(Mix(false, true, true, true, true));
            Assert.Equal(0.1f, Mix(true, true, true, true, true).Pitch);
            // With no emergency, the override wins; with one, at 313, current is held.
            Assert.Equal(0.2f, Mix(true, false, true, true, true).Pitch);
            Input.SetAxis("Vertical", 0.6f);
            // Manual wins over flexible: the Vertical axis 0.6 × front 0.5 = 0.3.
            Assert.Equal(0.3f, Mix(true, false, false, true, true).Pitch, 4);
            // With nothing else set, wanted is scaled: 0.8 × 0.5 = 0.4; factorsOnFlexibleOnly
            // leaves it at 0.8.
            Assert.Equal(0.4f, Mix(true, false, false, false, false).Pitch, 4);
            Assert.Equal(0.8f, Mix(true, false, false, false, false, factorsOnFlexibleOnly: true).Pitch, 4);

            float flexible = MotionVR_Utility.ApplyFactorsToLogicalModifiers(MotionVR_Manager.instance.FlexibleMode.GetLogicalValuesFromStaticVRSystem(), factors).Pitch;
            Assert.Equal(flexible, Mix(true, false, false, true, false).Pitch, 4);
            // mixAP blends the scaled wanted value 0.4 a quarter of the way toward the flexible
            // value.
            Assert.Equal(Mathf.Lerp(0.4f, flexible, 0.25f), Mix(true, false, false, true, false, mixAP: true).Pitch, 4);
        }

        /// <summary>
        /// With no settings file, three frames write the defaults (COM −1, type 0) and log why the
        /// platform does not start, with no null references in MotionVR code.
        /// </summary>
        [Fact]
        public void NoPlatformConfiguredLeavesThePanelsIdleAndQuitsAtOnce()
        {
            RegisterBehindLicence();
            Engine.LoadScene(MenuIndex);
            Engine.Step(3);
            Assert.Equal("{\"COMIndex\":-1,\"platformType\":0}", File.ReadAllText(settingsFile));
            Assert.True(Logged("Can't start the platform : Current platform set to None."));
            Assert.DoesNotContain(Log, l => l.Contains("NullReferenceException") && (l.Contains("MotionVR") || l.Contains("StartButtonBlocker")));
            Assert.False(MotionVRStartBlocker.content.activeSelf || MotionVRPanel.PopUpInitialization.activeSelf);
            Assert.Equal("State: Not started", MotionVRPanel.TextPlatformState.text);

            // With no platform, start loads the game at once and quit ends within one frame, with
            // no lowering.
            MotionVRController.StartButton(GameIndex);
            Engine.Step(2);
            Assert.Equal(GameIndex, SceneManager.GetActiveScene().buildIndex);
            Application.Quit();
            Engine.Step();
            Assert.False(Engine.Running);
            Assert.DoesNotContain(Log, l => l.Contains("NullReferenceException") && l.Contains("MotionVR"));
        }
    }
}
