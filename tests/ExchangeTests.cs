// The exchange with the patient manager through the example's scenes: Input.json imported into the
// menu's module, Input.json and Output.json written back, and the --gpv3 / --autostart starts.
// The process's real command line is set through Mono's runtime (as a launcher would pass it) and
// restored afterwards; the statics a fresh process would start with are reset around each test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Dispose hides Host's with new, so the command line and the statics are restored before the
    /// base clean-up runs.
    /// </summary>
    public class ExchangeTests : Host, IDisposable
    {
        /// <summary>
        /// Replaces the argument list the Mono runtime reports, which
        /// Environment.GetCommandLineArgs then returns, so the code under test sees the test's
        /// flags.
        /// </summary>
        [DllImport("__Internal")] static extern int mono_runtime_set_main_args(int argc, string[] argv);

        /// <summary>
        /// Captured when the test class is built, before any test changes the arguments, so Dispose
        /// can put them back.
        /// </summary>
        readonly string[] commandLine = Environment.GetCommandLineArgs();

        public ExchangeTests() => FreshProcess();

        public new void Dispose()
        {
            // The order matters: the real arguments come back first, then the statics are reset,
            // and only then does the host clean up.
            mono_runtime_set_main_args(commandLine.Length, commandLine);
            FreshProcess();
            base.Dispose();
        }

        static void FreshProcess()
        {
            // Clears the static manager instance so the next menu builds a new one from the files
            // rather than reusing the last test's import.
            typeof(CommunicationManagerHandler).GetProperty("CommunicationManagerInstance").SetValue(null, null);
            // The autostart timer is static and would otherwise carry a countdown from one test
            // into the next.
            typeof(PatientManager_AutoStart_Exercice).GetField("arg_autostartTimer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
            ((List<string>)typeof(CommandLineArgs).GetField("_additionnalArgs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            // The success and miss counters feed Output.json's score, so they start at zero.
            Variables.success = Variables.missed = 0;
        }

        static void CommandLine(params string[] args)
        {
            // argv[0] holds the program name, as GetCommandLineArgs returns it first, so the flags
            // follow from index 1.
            var all = new List<string> { "Program.exe" };
            all.AddRange(args);
            mono_runtime_set_main_args(all.Count, all.ToArray());
        }

        static void Click(Component c) =>
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        /// <summary>
        /// Windows-1252 is used both to write and to read the files, so accented names and keys
        /// such as "Durée" survive the round trip.
        /// </summary>
        static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        /// <summary>
        /// Single-quoted JSON, which Newtonsoft accepts; SelectedModule holds three parts separated
        /// by semicolons, and the parameters cover a range slider, plain strings, booleans and a
        /// dropdown with IndexSelected and Options.
        /// </summary>
        const string Input = @"{'SelectedModule':'Portes;Timed;0','SelectedPatient':'P01','Settings':{'SessionParametersManager':{'ParameterManager':{'Parameters':{
 'Amplitude':{'Name':{'French':'Amplitude'},'Content':{'BeginValue':10,'EndValue':90,'DefaultValue':55,'MovePlain':true}},
 'Durée':{'Name':{'French':'Durée'},'Content':'600'},
 'Marge':{'Name':{'French':'Marge'},'Content':{'BeginValue':0,'EndValue':1,'DefaultValue':0.3,'MovePlain':true}},
 'Vitesse latérale':{'Name':{'French':'Vitesse latérale'},'Content':{'BeginValue':0,'EndValue':1,'DefaultValue':0.8,'MovePlain':false}},
 'Minuteur':{'Name':{'French':'Minuteur'},'Content':true},
 'Décor':{'Name':{'French':'Décor'},'Content':false},
 'Mode':{'Name':{'French':'Mode'},'Content':{'IndexSelected':1,'Options':['Head','Back','Feet']}},
 'Taille du patient':{'Name':{'French':'Taille du patient'},'Content':'172'},
 'Patient':{'Name':{'French':'Patient'},'Content':'Hélène Dupré'}}}}}}";

        void Files(bool gpLock, string input)
        {
            // Whether gp.lock exists decides whether anything is imported, as the test without it
            // shows.
            if (gpLock) File.WriteAllText("gp.lock", "");
            if (input != null) File.WriteAllText("Input.json", input, Ansi);
            // Output.json always starts as an empty object, so any content found later was written
            // by the game.
            File.WriteAllText("Output.json", "{}");
        }

        static JToken Parameters(string file) =>
            JObject.Parse(File.ReadAllText(file, Ansi))["Settings"]["SessionParametersManager"]["ParameterManager"]["Parameters"];

        static void Menu(Action built = null)
        {
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.MenuIndex);
            // The callback runs after the scene is loaded but before its first frame, so listeners
            // and module edits are in place when the menu imports Input.json.
            built?.Invoke();
            Engine.Step(1);
        }

        [Fact]
        public void InputJsonFillsTheSelectedModule()
        {
            Files(true, Input);
            var heights = new List<string>();   // the menu recalibrates the height at the end of the frame
            Menu(() => Scenes.ExchangeHeight.onValueChanged.AddListener(heights.Add));

            Assert.True(Scenes.ExchangePatient.gameObject.activeInHierarchy);
            Assert.Equal("172", heights[0]);
            Assert.Equal(55, Scenes.ExchangeAmplitude.GetValue());
            Assert.Equal(600, Scenes.ExchangeDuration.GetValue());
            // The margin's 0.3 shows in the menu as 30, while the speed slider keeps the raw 0.8.
            Assert.Equal(30, Scenes.ExchangeMargin.GetValue(), 3);
            Assert.Equal(0.8f, Scenes.ExchangeSpeed.value, 3);
            Assert.True(Scenes.ExchangeTimer.isOn);
            // Importing Minuteur sets the shared timer flag as well as the toggle.
            Assert.True(Variables.isTimer);
            Assert.False(Scenes.ExchangeDecor.isOn);
            Assert.Equal(1, Scenes.ExchangeMode.value);
            Assert.Equal("Hélène Dupré", Scenes.ExchangePatient.text);
            Transform submodules = Scenes.ExchangeChecker.panels[0].transform;
            // Timed, the second part of SelectedModule, is the submodule switched on, while Free
            // stays off.
            Assert.True(submodules.Find("Timed").GetComponent<Toggle>().isOn);
            Assert.False(submodules.Find("Free").GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void AnOptionChosenThroughTheModuleDropdownIsKeptAndSent()
        {
            // The Mode parameter is removed and the module string names Back with 1, so the
            // dropdown can only take its value from the module string.
            Files(true, Input.Replace("Portes;Timed;0", "Portes;Back;1")
                .Replace("'Mode':{'Name':{'French':'Mode'},'Content':{'IndexSelected':1,'Options':['Head','Back','Feet']}},", ""));
            Menu();
            Engine.Step(2);
            Assert.Equal(1, Scenes.ExchangeMode.value);
            Assert.Equal(Variables.Mode.Back, Variables.mode);

            Click(Scenes.ExchangeMenuStart);
            // Starting writes SelectedModule back as module and number only, with the option's
            // index.
            Assert.Equal("Portes;1", (string)JObject.Parse(File.ReadAllText("Input.json", Ansi))["SelectedModule"]);
            Assert.Equal(1, (int)Parameters("Input.json")["Mode"]["Content"]["IndexSelected"]);
        }

        [Fact]
        public void StartWritesInputAndQuitWritesTheResultsToOutput()
        {
            Files(true, Input);
            Menu();
            // Setting the amplitude to 70 before these frames could have it overwritten by the
            // range the imported mode brings.
            Engine.Step(2);   // the imported mode has reached the menu (its amplitude range)
            Scenes.ExchangeAmplitude.Slider_AttachedSlider.value = 70;
            // The timer was imported on, so this click turns it off, which is sent as Minuteur
            // false.
            Click(Scenes.ExchangeTimer);
            Click(Scenes.ExchangeMenuStart);

            JObject input = JObject.Parse(File.ReadAllText("Input.json", Ansi));
            Assert.Equal("Portes;1", (string)input["SelectedModule"]);
            JToken sent = Parameters("Input.json");
            Assert.Equal(70f, (float)sent["Amplitude"]["Content"]["DefaultValue"]);
            Assert.False((bool)sent["Minuteur"]["Content"]);
            Assert.Equal("Hélène Dupré", (string)sent["Patient"]["Content"]);
            // The margin shown as 30 goes back out as 0.3.
            Assert.Equal(0.3f, (float)sent["Marge"]["Content"]["DefaultValue"], 3);

            // Two frames load the game scene the start button asked for.
            Engine.Step(2);
            Assert.Equal(Scenes.GameIndex, SceneManager.GetActiveScene().buildIndex);
            Variables.success = 3;
            Variables.missed = 1;
            Click(Scenes.GameQuitButton);
            Engine.Step(1);

            Assert.False(Engine.Running);
            Assert.Equal("Portes;1", (string)JObject.Parse(File.ReadAllText("Output.json", Ansi))["SelectedModule"]);
            JToken results = Parameters("Output.json");
            // With 3 successes and 1 miss the score is 3 / (3 + 1) × 100 = 75.
            Assert.Equal(75f, (float)results["Score"]["Content"]);
            Assert.Equal(3, (int)results["Réussites"]["Content"]);
            Assert.Equal(1, (int)results["Ratés"]["Content"]);
            Assert.Equal(70f, (float)results["Amplitude"]["Content"]["DefaultValue"]);
        }

        [Fact]
        public void SliderBlockTakesAValueChosenFromAList()
        {
            // A dropdown-shaped value replaces the amplitude range; IndexSelected 1 picks '45°',
            // which the slider block reads as 45.
            Files(true, Input.Replace("{'BeginValue':10,'EndValue':90,'DefaultValue':55,'MovePlain':true}",
                "{'IndexSelected':1,'Options':['30°','45°']}"));
            Menu();

            Assert.Equal(45, Scenes.ExchangeAmplitude.GetValue());

            // A decimal option reads the same where the decimal separator is a comma.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
                // The engine and the statics are reset so the menu imports again from scratch
                // under the French culture.
                Engine.Reset();
                FreshProcess();
                Files(true, Input.Replace("{'BeginValue':10,'EndValue':90,'DefaultValue':55,'MovePlain':true}",
                    "{'IndexSelected':1,'Options':['30°','42.5°']}"));
                Menu();
                Assert.Equal(42.5f, Scenes.ExchangeAmplitude.GetValue());
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void ModuleParametersWithoutAFrenchNameOrValueAndHandlersWithoutModulesAreLeftOut()
        {
            Files(true, Input);
            Menu(() =>
            {
                CommunicationModule module = Scenes.ExchangeMenuHandler.CommunicationModules[0];
                // A null parameter and a parameter named only in English are added before the
                // first frame; the import still fills the patient field and the mode, and the
                // export leaves out Note.
                module.Parameters.Add("Vide", null);
                var note = new CommunicationParameter(new DictionaryStringString { { "English", "Note" } }, uiType: ParameterUIComponentType.TEXT);
                note.UIComponents[1] = Scenes.ExchangePatient;
                module.Parameters.Add("Note", note);
            });
            Assert.Equal("Hélène Dupré", Scenes.ExchangePatient.text);
            Assert.Equal(1, Scenes.ExchangeMode.value);
            Click(Scenes.ExchangeMenuStart);
            Assert.Equal("Portes;1", (string)JObject.Parse(File.ReadAllText("Input.json", Ansi))["SelectedModule"]);
            Assert.Equal("Hélène Dupré", (string)Parameters("Input.json")["Patient"]["Content"]);
            Assert.Null(Parameters("Input.json")["Note"]);

            // A handler without modules leaves Input.json as it came.
            Engine.Reset();
            FreshProcess();
            Files(true, Input);
            // With no modules the start click leaves the file's three-part SelectedModule
            // untouched and logs no NullReferenceException.
            Menu(() => Scenes.ExchangeMenuHandler.CommunicationModules.Clear());
            Click(Scenes.ExchangeMenuStart);
            Assert.Equal("Portes;Timed;0", (string)JObject.Parse(File.ReadAllText("Input.json", Ansi))["SelectedModule"]);
            Assert.False(Logged("NullReferenceException"));
        }

        [Fact]
        public void ImportedSettingsAndTheirCopiesShareHashKeys()
        {
            // Replacing the six closing braces closes the parameters up to
            // SessionParametersManager, inserts a SubmodulesManager beside it inside Settings,
            // then closes Settings and the root.
            Files(true, Input.Replace("}}}}}}", "}}}},'SubmodulesManager':{'Submodules':[{'Name':'Timed'}]}}}"));
            Menu();
            SettingsManager imported = CommunicationManagerHandler.CommunicationManagerInstance.InputSettings.Settings;
            SettingsManager copy = CommunicationManagerHandler.CommunicationManagerInstance.Clone().InputSettings.Settings;
            var parameters = new HashSet<AParameter>(imported.SessionParametersManager.ParameterManager.Parameters.Values);
            // Each cloned parameter and submodule is found in a set built from the imported ones,
            // which needs equal hash codes and equality between the copies and the originals.
            Assert.All(copy.SessionParametersManager.ParameterManager.Parameters.Values, p => Assert.Contains(p, parameters));
            Assert.Contains(copy.SubmodulesManager.Submodules[0], new HashSet<ASubmodule>(imported.SubmodulesManager.Submodules));
            var moduleParameters = new HashSet<CommunicationParameter>(Scenes.ExchangeMenuHandler.CommunicationModules[0].Parameters.Values);
            // A module's parameter is found in a HashSet built from its own parameters.
            Assert.Contains(Scenes.ExchangeMenuHandler.CommunicationModules[0].Parameters["Patient"], moduleParameters);
        }

        [Fact]
        public void WithoutGpLockTheFilesGoAndNothingIsImported()
        {
            Files(false, Input);
            Menu();

            // Without gp.lock both exchange files are deleted, and the patient field stays hidden
            // and empty while the timer stays off.
            Assert.False(File.Exists("Input.json"));
            Assert.False(File.Exists("Output.json"));
            Assert.False(Scenes.ExchangePatient.gameObject.activeInHierarchy);
            Assert.Equal("", Scenes.ExchangePatient.text);
            Assert.False(Scenes.ExchangeTimer.isOn);
        }

        [Fact]
        public void UnknownModuleImportsNothingAndExportsTheFirstModule()
        {
            Files(true, Input.Replace("Portes;Timed;0", "Inconnu;Timed;0"));
            Menu();
            Assert.False(Scenes.ExchangePatient.gameObject.activeInHierarchy);
            Assert.Equal("", Scenes.ExchangePatient.text);

            Click(Scenes.ExchangeMenuStart);
            // An unknown module imports nothing, and the export falls back to the first module
            // with index 0 and an empty patient.
            Assert.Equal("Portes;0", (string)JObject.Parse(File.ReadAllText("Input.json", Ansi))["SelectedModule"]);
            Assert.Equal("", (string)Parameters("Input.json")["Patient"]["Content"]);
        }

        [Fact]
        public void MalformedInputJsonImportsNothing()
        {
            // The truncated JSON fails to parse: the error is logged and InputSettings stays null.
            Files(true, "{'SelectedModule':'Portes;Timed;0',");
            Menu();
            Engine.Step(2);

            Assert.True(Logged("An error occured while deserializing input settings"));
            Assert.Null(CommunicationManagerHandler.CommunicationManagerInstance.InputSettings);
            Assert.False(Scenes.ExchangePatient.gameObject.activeInHierarchy);
            Assert.Equal("", Scenes.ExchangePatient.text);
        }

        [Fact]
        public void Gpv3CoversTheMenuAndClicksStartAfterThreeFrames()
        {
            CommandLine("--gpv3");
            Engine.RegisterScene("Menu", Scenes.MenuContent);   // no game scene: the menu stays
            Engine.LoadScene(0);
            // With 60 real seconds the autostart component does not click during the test, so the
            // single click seen comes from the cover after its three frames.
            Scenes.ExchangeAutoStartMenu.delay = 60;   // real seconds: leaves the click to the cover's frames
            int clicks = 0;
            Scenes.ExchangeMenuStart.onClick.AddListener(() => clicks++);
            Image cover = Scenes.ExchangeMenuAutoStart.GetComponent<Image>();

            Engine.Step(3);
            Assert.True(cover.enabled);
            Assert.Equal(0, clicks);
            Engine.Step(1);
            Assert.Equal(1, clicks);
            Assert.True(Logged("[GPV3] Menu : AutoStart triggered"));
            Engine.Step(5);
            // Five more frames bring no second click.
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void Gpv3WaitsForTheUsersClickFirst()
        {
            CommandLine("--gpv3");
            Engine.RegisterScene("Menu", Scenes.MenuContent);
            Engine.LoadScene(0);
            // A 0.05 s delay is short enough to expire within the loop below.
            Scenes.ExchangeAutoStartMenu.delay = 0.05f;
            int clicks = 0;
            Scenes.ExchangeMenuStart.onClick.AddListener(() => clicks++);
            Engine.Step(1);
            Click(Scenes.ExchangeMenuStart);
            // Each round sleeps 5 ms of real time, so within 100 rounds the delay passes and the
            // component finds the user's click already made.
            for (int i = 0; i < 100 && !Logged("already triggered by user"); i++)
            {
                System.Threading.Thread.Sleep(5);
                Engine.Step(1);
            }

            Assert.Equal(1, clicks);
            Assert.True(Logged("[AutoStart/Menu] Autostart already triggered by user -> Skip"));
            Assert.False(Logged("[GPV3] Menu : AutoStart triggered"));
        }

        [Fact]
        public void AddedGpv3ArgumentStartsTheMenuBehindTheBlackScreenAtDelayZero()
        {
            // The flag is added in upper case through CommandLineArgs rather than the process's
            // arguments.
            CommandLineArgs.Add("--GPV3");
            Engine.RegisterScene("Menu", Scenes.MenuContent);
            Engine.LoadScene(0);
            Scenes.ExchangeAutoStartMenu.delay = 0;
            int clicks = 0;
            Scenes.ExchangeMenuStart.onClick.AddListener(() => clicks++);
            Engine.Step(1);

            // At delay 0 the first frame shows the black screen and clicks start once.
            Assert.True(Scenes.ExchangeAutoStartMenu.GameObject_blackScreen.activeSelf);
            Assert.Equal(1, clicks);
            Assert.True(Logged("[AutoStart/Menu] Autostart triggered after 0s"));
            Assert.False(Scenes.ExchangeMenuAutoStart.GetComponent<Image>().enabled);   // reads the real command line only
            Engine.Step(5);
            Assert.Equal(1, clicks);
        }

        static PatientManager_AutoStart_Exercice Game()
        {
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.GameIndex);
            Engine.Step(1);
            return Scenes.ExchangeExerciseAutoStart;
        }

        [Fact]
        public void AutostartCountsDownAndClicksStartAtZero()
        {
            CommandLine("--autostart", "2");
            PatientManager_AutoStart_Exercice auto = Game();

            Assert.True(auto.canvas.activeSelf);
            // The remaining time shows its whole seconds large and its first decimal small, here
            // 2,0.
            Assert.Equal("<size=200>2</size><size=50>,0</size>", auto.timeBeforeStartText.text);
            Assert.Equal(0f, auto.timerClockwise.fillAmount);
            Engine.Step(45);   // 0.75 s
            // 45 frames at 1/60 s are 0.75 s: 1.25 s remain, shown as 1,2, and the ring fills 0.75
            // / 2 = 0.375.
            Assert.Equal("<size=200>1</size><size=50>,2</size>", auto.timeBeforeStartText.text);
            Assert.InRange(auto.timerClockwise.fillAmount, 0.37f, 0.38f);
            Assert.True(Scenes.ExchangeGameStart.gameObject.activeSelf);

            Assert.True(Engine.StepUntil(() => !auto.canvas.activeSelf, 3));
            // The canvas hides once 2 s of game time have passed, within one frame's margin.
            Assert.InRange(Time.time, 2f, 2.05f);
            Assert.True(Logged("Autostart triggered !"));
            Assert.False(Scenes.ExchangeGameStart.gameObject.activeSelf);
            Assert.False(Variables.gameIsPaused);
        }

        [Fact]
        public void AutostartWithoutDelayOrWithAWrongOneClicksAtOnceAndAUserClickEndsIt()
        {
            // A delay of 0 and one that is not a number both skip the countdown: the canvas never
            // shows and the start button is already gone.
            foreach (string delay in new[] { "0", "x" })
            {
                Engine.Reset();
                FreshProcess();
                CommandLine("--autostart", delay);
                PatientManager_AutoStart_Exercice auto = Game();
                Assert.False(auto.canvas.activeSelf);
                Assert.False(Scenes.ExchangeGameStart.gameObject.activeSelf);
            }

            Engine.Reset();
            // The log is cleared because the earlier rounds logged their own triggers, and the
            // last assert must see only this run.
            Log.Clear();
            CommandLine("--autostart", "3");
            PatientManager_AutoStart_Exercice waiting = Game();
            Click(Scenes.ExchangeGameStart);
            Assert.False(waiting.canvas.activeSelf);
            // 240 frames are 4 s at 1/60 s, past the 3 s delay, yet no trigger is logged after the
            // user's click.
            Engine.Step(240);
            Assert.False(Logged("Autostart triggered !"));
        }
    }
}
