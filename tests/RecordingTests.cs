// Recording a session to CSV and the information panel (scene 0): the folder panel of the SFB
// stand-in is answered on standard input; the force plates' stand-in
// (stubs/devices/kforce_plates.py) streams a sway written to its loads file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using LorreNix.MathFunctions;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    /// <summary>
    /// Tests the recorder and the information panel. A background thread writes a changing load
    /// into a file that the force-plate script streams over its two ports. Dispose quits the engine
    /// before killing the script, so the plates' threads and ports are shut down first.
    /// </summary>
    public class RecordingTests : Host, IDisposable
    {
        readonly string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// Kept so a test that switches to French does not change the language for later tests.
        /// </summary>
        readonly string previousLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
        /// <summary>
        /// Real-time clock for Run.
        /// </summary>
        readonly Stopwatch clock = Stopwatch.StartNew();
        Process plates;
        Thread sway;
        /// <summary>
        /// volatile because the sway thread's loop reads it while Dispose clears it from the test
        /// thread.
        /// </summary>
        volatile bool swaying;

        public RecordingTests()
        {
            // ProgramFinder's data folder (the plates' settings) falls back under XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "share"));
            Directory.CreateDirectory(Path.Combine(Dir, "share"));
            Directory.CreateDirectory(Path.Combine(Dir, "LocalLow", "Solvira", "GPData"));
        }

        void IDisposable.Dispose()
        {
            // Skipped when a test already ended the engine.
            if (Engine.Running)   // OnApplicationQuit stops the plates' threads and closes their ports
            {
                Application.Quit();
                Engine.Step();
            }
            swaying = false;
            // Join waits for the loop to notice swaying is false; sway is null when no plates were
            // started.
            sway?.Join();
            if (plates != null)
            {
                if (!plates.HasExited) Process.Start("kill", "-TERM " + plates.Id).WaitForExit();
                if (!plates.WaitForExit(3000)) plates.Kill();
            }
            I2.Loc.LocalizationManager.CurrentLanguage = previousLanguage;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            Dispose();
        }

        void LoadMenu()
        {
            RegisterBehindLicence();
            Engine.LoadScene(MenuIndex);
            Engine.Step(2);
        }

        /// <summary>Runs frames that follow real time, as the example's loop does.</summary>
        void Run(double seconds)
        {
            // Each frame's delta is the measured real time since the previous one, a little over
            // 10 ms. The loop stops at the first frame past end, so the run slightly overshoots
            // the duration.
            double last = clock.Elapsed.TotalSeconds, end = last + seconds;
            while (last < end)
            {
                Thread.Sleep(10);
                double now = clock.Elapsed.TotalSeconds;
                Engine.Step(1, (float)(now - last));
                last = now;
            }
        }

        static void Click(Component control, string answer = null)
        {
            // When answer is given, it goes to stdin followed by a newline for the folder dialog;
            // "" sends a bare newline, which cancels. The finally restores stdin even if a handler
            // throws, and the extra frame lets the panel update.
            TextReader stdin = Console.In;
            if (answer != null) Console.SetIn(new StringReader(answer + "\n"));
            try { ExecuteEvents.Execute(control.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler); }
            finally { Console.SetIn(stdin); }
            Engine.Step();
        }

        /// <summary>Starts the plates' stand-in with a sway from left to right and back at hz (0: leaning left, still).</summary>
        void StartSwayingPlates(double hz = 0.5, [CallerFilePath] string here = "")
        {
            // The sway follows left = 10(1 + 0.5 cos) and right = 10(1 − 0.5 cos), a constant
            // total of 20. At t = 0 that is 15 and 5; at 0.5 Hz, 1 s later it is 5 and 15. With hz
            // 0, cos stays 1, so the plates hold 15/5, leaning left.
            string loads = Path.Combine(Dir, "loads.txt");
            swaying = true;
            sway = new Thread(() =>
            {
                var since = Stopwatch.StartNew();
                while (swaying)
                {
                    double s = Math.Cos(2 * Math.PI * hz * since.Elapsed.TotalSeconds);
                    double left = 10 * (1 + 0.5 * s), right = 10 * (1 - 0.5 * s);
                    // InvariantCulture keeps the decimal point whatever the machine's culture.
                    // Each plate's four values are equal, and each write goes to a temporary file
                    // that is then copied over the read one, never written in place.
                    File.WriteAllText(loads + ".tmp", string.Format(CultureInfo.InvariantCulture, "left {0} {0} {0} {0}\nright {1} {1} {1} {1}\n", left, right));
                    File.Copy(loads + ".tmp", loads, true);
                    Thread.Sleep(15);
                }
            });
            sway.Start();
            string script = Path.Combine(Path.GetDirectoryName(here), "..", "stubs", "devices", "kforce_plates.py");
            plates = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" --file \"{loads}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // The script first prints one line per plate, left then right, whose second word is
            // that plate's port name; ReadLine blocks until each arrives.
            string left = plates.StandardOutput.ReadLine().Split(' ')[1], right = plates.StandardOutput.ReadLine().Split(' ')[1];
            // The settings name the stand-in's ports, so they are tried before any other serial port.
            File.WriteAllText(Path.Combine(Dir, "LocalLow", "Solvira", "GPData", "StaticVR.settings"),
                "{\"leftCOMPortName\":\"" + left + "\",\"rightCOMPortName\":\"" + right + "\",\"minimalWeight\":5}");
        }

        /// <summary>
        /// Records four seconds of the 0.5 Hz sway and checks the file's header lines, its rows and
        /// its summary.
        /// </summary>
        [Fact]
        public void RecordsTheSwayOnThePlatesToACsvWithItsSummary()
        {
            StartSwayingPlates();
            LoadMenu();
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), InformationPanel.InputField_Path.text);
            // Polls for up to 100 × 0.1 s = 10 s of real time until the plates report readings.
            for (int i = 0; i < 100 && !StaticVR_Manager.IsPlatformsReading(); i++) Run(0.1);
            Assert.True(StaticVR_Manager.IsPlatformsReading());

            string folder = Directory.CreateDirectory(Path.Combine(Dir, "records")).FullName;
            // The dialog answer "records" resolves to the folder created just above.
            Click(InformationPanel.Button_Browse, "records");
            Assert.Equal(folder, InformationPanel.InputField_Path.text);
            Click(InformationPanel.Toggle_RecordRawData);
            Click(InformationPanel.Toggle_RecordSmoothData);
            Assert.False(InformationPanel.Toggle_RecordPlatformData.interactable);   // MotionVR is not running
            Click(InformationPanel.startRecordingButton);
            Assert.True(Recorder.IsRecording());
            Engine.Step();
            Assert.True(InformationPanel.Button_StopRecording.activeSelf);
            Assert.True(RecordingBadge.RecordingPanel.activeSelf);

            Run(4);
            Click(InformationPanel.Button_StopRecording.GetComponent<Button>());
            Engine.Step();
            Assert.False(Recorder.IsRecording());
            Assert.False(RecordingBadge.RecordingPanel.activeSelf);

            string file = Assert.Single(Directory.GetFiles(folder));
            // The file name carries the product name and the date and time to the second, with
            // AM/PM.
            Assert.Matches(@"/Record_" + Application.productName + @"_\d{4}_\d\d_\d\d_\d\d_\d\d_\d\d_(AM|PM)\.csv$", file);
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Record StaticVR raw data = Enabled", lines[6]);
            Assert.Equal("Record MotionVR data = Disabled", lines[8]);
            Assert.Equal("Time elapsed;[StaticVR] Raw mediolateral axis;[StaticVR] Raw anterioposterior axis;[StaticVR] Smoothed mediolateral axis;[StaticVR] Smoothed anterioposterior axis;", lines[10]);
            string[][] rows = lines.Skip(11).TakeWhile(l => !l.StartsWith("=")).Select(l => l.Split(';')).ToArray();
            Assert.InRange(rows.Length, 150, 400);   // one a frame
            Assert.All(rows, r => Assert.Equal(6, r.Length));
            float[] ml = rows.Select(r => float.Parse(r[1], CultureInfo.InvariantCulture)).ToArray();
            // The mediolateral value must cross ±0.1 both ways, showing the sway reached both
            // sides.
            Assert.True(ml.Min() < -0.1f && ml.Max() > 0.1f);

            string[] summary = lines.SkipWhile(l => !l.StartsWith("Average;")).ToArray();
            Assert.Equal(new[] { "Average", "Amplitude", "Length", "Frequency" }, summary.Take(4).Select(l => l.Split(';')[0]));
            Assert.InRange(float.Parse(summary[1].Split(';')[1], CultureInfo.InvariantCulture), 0.2f, 2f);
            // The summary's frequency column is checked against the 0.5 Hz the sway thread writes.
            Assert.InRange(float.Parse(summary[3].Split(';')[1], CultureInfo.InvariantCulture), 0.4f, 0.6f);   // the sway's 0.5 Hz
            Assert.Equal("End of recording.", summary[5]);
        }

        /// <summary>
        /// Checks the French panel texts, the frame-rate colour and the developer options gating
        /// the display toggles.
        /// </summary>
        [Fact]
        public void PanelShowsTheFrameRateAndBindsTheDeveloperOptionsInItsLanguage()
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "French";
            LoadMenu();
            Assert.Equal("Options d'enregistrement", InformationPanel.Text_RecordSettings.text);
            Assert.Equal("Parcourir", InformationPanel.Text_Parcourir.text);
            Assert.Equal("Enregistrement en cours...", RecordingBadge.Text_Recording.text);

            Engine.Step(10, 1 / 90f);
            // Frames of 1/90 s show 89 or 90 in green, allowing for rounding; 1/60 s shows 60 in
            // red.
            Assert.Matches(@"^Vitesse d'exécution : <b><color=#22b14c>(89|90) FPS</color></b>$", InformationPanel.Text_ExecutionSpeed.text);
            Engine.Step(10, 1 / 60f);
            Assert.Contains("<color=#c00000>60 FPS", InformationPanel.Text_ExecutionSpeed.text);

            Assert.False(InformationPanel.Toggle_DisplayGraphics.interactable);
            Click(InformationPanel.Toggle_EnableDeveloperOptions);
            Assert.True(GlobalSettings.Instance.developerOptionsEnabled);
            Assert.True(InformationPanel.Toggle_DisplayGraphics.interactable);
            Click(InformationPanel.Toggle_DisplayGraphics);
            Click(InformationPanel.Toggle_DisplayState);
            Assert.True(GlobalSettings.Instance.IsGraphicsEnabled());
            Assert.True(GlobalSettings.Instance.IsPortStatesEnabled());
            // Changing the setting directly still updates the toggle after one frame, and graphics
            // then report off.
            GlobalSettings.Instance.developerOptionsEnabled = false;   // the panel follows the settings
            Engine.Step();
            Assert.False(InformationPanel.Toggle_EnableDeveloperOptions.isOn);
            Assert.False(GlobalSettings.Instance.IsGraphicsEnabled());
        }

        [Fact]
        public void StartingNeedsAnOptionAndAnExistingFolderAndCancelKeepsTheFolder()
        {
            LoadMenu();
            Directory.CreateDirectory(Path.Combine(Dir, "kept"));
            // The second browse is cancelled and leaves the first choice in place.
            Click(InformationPanel.Button_Browse, "kept");
            Click(InformationPanel.Button_Browse, "");   // cancelled
            Assert.Equal(Path.Combine(Dir, "kept"), InformationPanel.InputField_Path.text);

            Assert.False(InformationPanel.startRecordingButton.interactable);   // no option checked
            Click(InformationPanel.startRecordingButton);
            Assert.False(Recorder.IsRecording());

            InformationPanel.InputField_Path.text = Path.Combine(Dir, "missing");
            // Started directly, so the missing folder reaches the recorder: nothing records, and
            // the error is logged.
            Recorder.StartRecording(InformationPanel.InputField_Path.text + "/Record.csv", true, false, false);
            Assert.False(Recorder.IsRecording());
            Assert.True(Logged("DirectoryNotFoundException") || Logged("Could not find"));
        }

        /// <summary>
        /// A recording of a single frame has one data row, and its summary is all zeros.
        /// </summary>
        [Fact]
        public void OneSampleGivesItsOwnValuesAsSummary()
        {
            LoadMenu();
            string file = Path.Combine(Dir, "one.csv");
            Recorder.StartRecording(file, true, false, false);
            Engine.Step(1, 0.02f);
            Recorder.StopRecording();
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(new[] { "Average;0;0;", "Amplitude;0;0;", "Length;0;0;" }, lines.SkipWhile(l => !l.StartsWith("Average;")).Take(3));
            Assert.Single(lines.Skip(11).TakeWhile(l => !l.StartsWith("=")));
        }

        [Fact]
        public void StillLoadsOffCentreGiveNoAmplitudeNorLength()
        {
            StartSwayingPlates(0);
            LoadMenu();
            // Waits up to 10 s for a non-zero axis, then requires it to be clearly off centre.
            for (int i = 0; i < 100 && StaticVR_Manager.Input.GetAxis(false).x == 0; i++) Run(0.1);
            Assert.True(Math.Abs(StaticVR_Manager.Input.GetAxis(false).x) > 0.1f);
            string file = Path.Combine(Dir, "still.csv");
            Recorder.StartRecording(file, true, false, false);
            Run(0.5);
            Recorder.StopRecording();
            string[] lines = File.ReadAllLines(file);
            // Half a second on still loads leaves amplitude and length at zero even though the
            // position is not centred.
            Assert.Equal(new[] { "Amplitude;0;0;", "Length;0;0;" }, lines.SkipWhile(l => !l.StartsWith("Average;")).Skip(1).Take(2));
        }

        [Fact]
        public void FrequencyOfAKnownSineIsItsOwn()
        {
            // Ten seconds of fixed steps (50 Hz) of a 0.5 Hz sine, as DataRecorder hands them on.
            List<float> sine = Enumerable.Range(0, 500).Select(i => Mathf.Sin(2 * Mathf.PI * 0.5f * i * Time.fixedDeltaTime)).ToList();
            // frequency is read right after StartCalculation, so the test passes only if the
            // callback has already run by then.
            float frequency = 0;
            Fourier.StartCalculation(sine, array => frequency = Fourier.MaximalFrequency(array));
            Assert.Equal(0.5f, frequency, 3);
        }
    }
}
