// The exchange with the patient manager, which leaves gp.lock, Input.json and Output.json in the
// working directory and passes --gpv3 / --autostart N.
// Scene 0: the importer (first, so that without gp.lock the files are gone before anything reads
// them), the module settings checker, the environment handler and the communication handler; the
// module container whose "Portes" panel holds the sub-module toggles and whose parameters are the
// menu's session settings (amplitude and duration blocks, lateral speed slider, timer toggle, mode
// dropdown, patient height field) and the module's own patient text, scenery switch and margin
// block (percentage). The start button has the environment handler write Input.json back.
// PatientManager_AutoStart_Menu's cover and Solvira's AutoStartMenu black screen click the start
// button under --gpv3.
// Scene 1: a handler whose parameters are TextScoreAirShip's results and the game panel's amplitude,
// speed and mode, written to Output.json by QuitManager's BeforeApplicationQuit; and
// PatientManager_AutoStart_Exercice's countdown canvas on the game's start button.
using System.Collections.Generic;
using LorreNix.Parameters;
using Solvira.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public const string ExchangeModule = "Portes";

        public static ModuleValuesImporter ExchangeImporter;
        public static ModuleSettingsChecker ExchangeChecker;
        public static EnvironmentHandler ExchangeMenuEnvironment, ExchangeGameEnvironment;
        public static CommunicationManagerHandler ExchangeMenuHandler, ExchangeGameHandler;
        public static PatientManager_AutoStart_Menu ExchangeMenuAutoStart;
        public static AutoStartMenu ExchangeAutoStartMenu;
        public static PatientManager_AutoStart_Exercice ExchangeExerciseAutoStart;
        public static Button ExchangeMenuStart, ExchangeGameStart;
        public static SliderBlock ExchangeAmplitude, ExchangeDuration, ExchangeMargin;
        public static Toggle ExchangeTimer;
        public static Switch ExchangeDecor;
        public static Dropdown ExchangeMode;
        public static Slider ExchangeSpeed;
        public static InputField ExchangeHeight;
        public static Text ExchangePatient;
        public static TextScoreAirShip ExchangeScore;

        static partial void MenuExchangeObjects()
        {
            GameObject root = Obj("PatientManagerExchange");
            ExchangeImporter = root.AddComponent<ModuleValuesImporter>();
            ExchangeChecker = root.AddComponent<ModuleSettingsChecker>();
            ExchangeMenuEnvironment = root.AddComponent<EnvironmentHandler>();

            ExchangeMenuHandler = Add<CommunicationManagerHandler>("CommunicationManagerHandler", root.transform);
            GameObject modules = Obj("Modules", root.transform);
            GameObject panel = Obj(ExchangeModule, modules.transform, false);
            panel.AddComponent<Animator>();
            ExchangeMenuHandler.ModuleSettingsChecker = ExchangeChecker;

            // The menu's session settings where the menu has them, else the module's own controls.
            Transform session = ExchangeFind("Menu", "Panels/Panel_Session/SessionSettings");
            ExchangeAmplitude = ExchangeFind<SliderBlock>(session, "Amplitude") ?? ExchangeBlock("Amplitude", panel.transform, 10, 90, 40, true);
            ExchangeDuration = ExchangeFind<SliderBlock>(session, "Duration") ?? ExchangeBlock("Duration", panel.transform, 60, 1200, 300, true);
            ExchangeSpeed = ExchangeFind<Slider>(session, "LateralSpeed/Slider") ?? Add<Slider>("LateralSpeed", panel.transform);
            ExchangeTimer = ExchangeFind<Toggle>(session, "Timer") ?? Add<Toggle>("Timer", panel.transform);
            ExchangeMode = ExchangeFind<Dropdown>(session, "Mode/Dropdown");
            if (ExchangeMode == null)
            {
                ExchangeMode = Add<Dropdown>("Mode", panel.transform);
                ExchangeMode.AddOptions(new List<string> { "Head", "Back", "Feet" });
            }
            ExchangeHeight = ExchangeFind<InputField>(session, "PatientHeight/PatientHeightField") ?? Add<InputField>("PatientHeight", panel.transform);
            ExchangePatient = Label("Patient", panel.transform);
            ExchangeDecor = Add<Switch>("Decor", panel.transform);
            ExchangeDecor.isOn = true;
            ExchangeMargin = ExchangeBlock("Margin", panel.transform, 0, 100, 50, true);

            GameObject submodules = Obj("Submodules", panel.transform);
            foreach (string sub in new[] { "Free", "Timed" })
                Add<Toggle>(sub, submodules.transform).isOn = sub == "Free";

            CommunicationModule module = new CommunicationModule(ExchangeModule);
            ExchangeParameter(module, "Amplitude", "Amplitude", ParameterUIComponentType.SLIDERBLOCK_Value, null, ExchangeAmplitude);
            ExchangeParameter(module, "Durée", "Duration", ParameterUIComponentType.SLIDERBLOCK_Value, null, ExchangeDuration);
            ExchangeParameter(module, "Marge", "Margin", ParameterUIComponentType.SLIDERBLOCK_Percentage, null, ExchangeMargin);
            ExchangeParameter(module, "Vitesse latérale", "Lateral speed", ParameterUIComponentType.SLIDER, ExchangeSpeed);
            ExchangeParameter(module, "Minuteur", "Timer", ParameterUIComponentType.TOGGLE, ExchangeTimer);
            ExchangeParameter(module, "Décor", "Scenery", ParameterUIComponentType.SWITCH, ExchangeDecor);
            ExchangeParameter(module, "Mode", "Mode", ParameterUIComponentType.DROPDOWN, ExchangeMode);
            ExchangeParameter(module, "Taille du patient", "Patient height", ParameterUIComponentType.INPUTFIELD, ExchangeHeight);
            ExchangeParameter(module, "Patient", "Patient", ParameterUIComponentType.TEXT, ExchangePatient);
            ExchangeMenuHandler.AddCommunicationModule(module);

            ExchangeImporter.Container = modules;
            ExchangeImporter.CommunicationManagerHandlerList = new List<CommunicationManagerHandler> { ExchangeMenuHandler };
            ExchangeChecker.InterfaceMenuContainer = modules;
            ExchangeChecker.panels = new[] { submodules };
            ExchangeChecker.dropdowns = new[] { ExchangeMode.gameObject };

            GameObject environments = Obj("Environments", root.transform);
            Toggle doors = Add<Toggle>(ExchangeModule, environments.transform);
            doors.isOn = true;
            ExchangeMenuEnvironment.Toggles = new List<Toggle> { doors };
            ExchangeMenuEnvironment.Handlers = new List<CommunicationManagerHandler> { ExchangeMenuHandler };

            // The menu's start button where the menu has one, else the exchange's own; starting
            // writes the chosen settings back into Input.json.
            ExchangeMenuStart = ExchangeFind<Button>(ExchangeFind("Menu", ""), "StartButton")
                ?? Button("StartButton", root.transform, "Start", () => SceneManager.LoadScene(GameIndex));
            EnvironmentHandler environment = ExchangeMenuEnvironment;
            ExchangeMenuStart.onClick.AddListener(() => environment.RefreshSelectedHandler(true));

            GameObject cover = Obj("AutoStartCover", root.transform);
            cover.AddComponent<Image>();
            ExchangeMenuAutoStart = cover.AddComponent<PatientManager_AutoStart_Menu>();
            ExchangeMenuAutoStart.startButton = ExchangeMenuStart;

            GameObject autoStart = Obj("AutoStartMenu", root.transform);
            ExchangeAutoStartMenu = autoStart.AddComponent<AutoStartMenu>();
            ExchangeAutoStartMenu.GameObject_blackScreen = Obj("BlackScreen", autoStart.transform, false);
            ExchangeAutoStartMenu.GameObject_blackScreen.AddComponent<Image>();
            ExchangeAutoStartMenu.Button_startExerciceScene = ExchangeMenuStart;
            ExchangeAutoStartMenu.Buttons_additionnalCalls = new Button[0];
        }

        static partial void GameExchangeObjects()
        {
            GameObject root = Obj("PatientManagerExchange");
            ExchangeGameHandler = root.AddComponent<CommunicationManagerHandler>();
            ExchangeGameEnvironment = root.AddComponent<EnvironmentHandler>();

            // The game's score text and panel where the game has them, else the exchange's own.
            ExchangeScore = Object.FindObjectOfType<TextScoreAirShip>()
                ?? Label("TextScoreAirShip", root.transform).gameObject.AddComponent<TextScoreAirShip>();
            Transform panel = ExchangeFind("GameUI", "Panel");
            CommunicationModule module = new CommunicationModule(ExchangeModule);
            ExchangeResult(module, "Score", "Score", "GetScoreResult");
            ExchangeResult(module, "Réussites", "Validated", "GetValidatedResult");
            ExchangeResult(module, "Ratés", "Missed", "GetMissedResult");
            if (ExchangeFind<SliderBlock>(panel, "Amplitude") is SliderBlock amplitude)
                ExchangeParameter(module, "Amplitude", "Amplitude", ParameterUIComponentType.SLIDERBLOCK_Value, null, amplitude);
            if (ExchangeFind<SliderBlock>(panel, "Speed") is SliderBlock speed)
                ExchangeParameter(module, "Vitesse", "Speed", ParameterUIComponentType.SLIDERBLOCK_Value, null, speed);
            if (ExchangeFind<Dropdown>(panel, "Mode/Dropdown") is Dropdown mode)
                ExchangeParameter(module, "Mode", "Mode", ParameterUIComponentType.DROPDOWN, mode);
            ExchangeGameHandler.AddCommunicationModule(module);

            GameObject environments = Obj("Environments", root.transform);
            Toggle doors = Add<Toggle>(ExchangeModule, environments.transform);
            doors.isOn = true;
            ExchangeGameEnvironment.Toggles = new List<Toggle> { doors };
            ExchangeGameEnvironment.Handlers = new List<CommunicationManagerHandler> { ExchangeGameHandler };

            // The results go out when the game quits under the patient manager (QuitManager's
            // BeforeApplicationQuit, where the game has one).
            EnvironmentHandler environment = ExchangeGameEnvironment;
            QuitManager quit = Object.FindObjectOfType<QuitManager>();
            if (quit != null) quit.BeforeApplicationQuit.AddListener(() => environment.RefreshSelectedHandler(false));

            ExchangeGameStart = ExchangeFind<Button>(panel, "ButtonStart") ?? Button("ButtonStart", root.transform, "Start");
            GameObject autoStart = Obj("AutoStartExercice", root.transform);
            ExchangeExerciseAutoStart = autoStart.AddComponent<PatientManager_AutoStart_Exercice>();
            ExchangeExerciseAutoStart.AutoStartEnabled = true;
            ExchangeExerciseAutoStart.startButton = ExchangeGameStart;
            ExchangeExerciseAutoStart.canvas = Obj("AutoStartCanvas", autoStart.transform);
            ExchangeExerciseAutoStart.timeBeforeStartText = Label("TimeBeforeStart", ExchangeExerciseAutoStart.canvas.transform);
            ExchangeExerciseAutoStart.timerClockwise = Add<Image>("TimerClockwise", ExchangeExerciseAutoStart.canvas.transform);
        }

        /// <summary>A child (by path, "" for itself) of a root object, or null.</summary>
        static Transform ExchangeFind(string root, string path)
        {
            GameObject go = GameObject.Find(root);
            return go == null ? null : path == "" ? go.transform : go.transform.Find(path);
        }

        static T ExchangeFind<T>(Transform parent, string path) where T : Component
        {
            Transform child = parent == null ? null : parent.Find(path);
            return child == null ? null : child.GetComponent<T>();
        }

        /// <summary>A slider block with its slider and text, its parameter's range and value.</summary>
        static SliderBlock ExchangeBlock(string name, Transform parent, float min, float max, float value, bool wholeNumbers)
        {
            GameObject go = Obj(name, parent);
            Slider slider = Add<Slider>("Slider", go.transform);
            Text text = Label("Text", go.transform);
            SliderBlock block = go.AddComponent<SliderBlock>();
            block.Slider_AttachedSlider = slider;
            block.Text_AttachedText = text;
            block.sliderParameter.minValue = min;
            block.sliderParameter.maxValue = max;
            block.sliderParameter.value = value;
            block.sliderParameter.wholeNumbers = wholeNumbers;
            return block;
        }

        /// <summary>A parameter held by a UI component (at its type's index) or a slider block.</summary>
        static void ExchangeParameter(CommunicationModule module, string french, string english, ParameterUIComponentType type,
            Object component, SliderBlock block = null)
        {
            var names = new DictionaryStringString { { "French", french }, { "English", english } };
            var parameter = new CommunicationParameter(names, ParameterStatusType.UI_COMPONENT, type, special: block,
                paramType: AParameter.Type.INPARAMETER | AParameter.Type.OUTPARAMETER);
            if (component != null) parameter.UIComponents[(int)type] = component;
            module.Parameters.Add(french, parameter);
        }

        /// <summary>A result read through one of the score text's export methods.</summary>
        static void ExchangeResult(CommunicationModule module, string french, string english, string exportMethod)
        {
            var names = new DictionaryStringString { { "French", french }, { "English", english } };
            module.Parameters.Add(french, new CommunicationParameter(names, ParameterStatusType.MONOBEHAVIOUR,
                scriptReference: ExchangeScore, exportMethodName: exportMethod, paramType: AParameter.Type.RESULTPARAMETER));
        }
    }
}
