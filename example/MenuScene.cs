// Scene 0's menu: the settings file (Settings, first, so the others find its values) and the
// cameras MultidisplayManager switches; the parameters kept across loads (ParametersManager); the
// menu canvas with the product identity (MainMenu: logo, name, version, UDI line), the tab strip
// (UI_LeftPanel with UI_Button tabs; the tabs were added with MainMenu.AddNewMenu/AddNewShortcuts
// from its templates, as its editor tool does), the session settings tab (MenuUIManager with its
// slider blocks, mode dropdown block, toggles, UIEnabler and patient height field), the shortcuts
// tab (UI_Raccourcis pages), an information icon (Popup), the start and quit buttons and the
// first-run popup of a version (UpdateNotificationManager); SoftwareInformations; the FPS counter
// kept across loads (FPSCounterPanel, DontDestroyOnLoad); an OnStartEvent that calibrates the
// patient height from the head camera at the end of the first frame.
using System.Collections.Generic;
using System.Reflection;
using LorreNix;
using LorreNix.FPSCounter;
using LorreNix.Menu;
using LorreNix.Parameters;
using Param = LorreNix.Parameters.Parameter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Set by MenuObjects and read by the other scene files, such as MotionVRScene.cs, which
        /// places its start button overlay next to MenuStartButton.
        /// </summary>
        public static Settings MenuSettings;
        public static MultidisplayManager Multidisplay;
        public static Transform MenuHead, SecondScreenCamera;
        public static ParametersManager MenuParameters;
        public static MainMenu MainMenu;
        public static UI_LeftPanel MenuTabs;
        public static UI_Raccourcis MenuShortcuts;
        public static MenuUIManager MenuUI;
        public static SliderBlock MenuAmplitude, MenuSpeed, MenuDoorSize, MenuDoorLength, MenuLastDoor,
            MenuDuration, MenuHoldingTime, MenuRestTime, MenuHeightOffset;
        public static DropdownBlock MenuMode;
        public static Toggle MenuTimer, MenuEnvironment, MenuSmooth;
        public static InputField MenuPatientHeight;
        public static Button MenuStartButton, MenuQuitButton, MenuCalibrateButton;
        public static Popup MenuInfo;
        public static UpdateNotificationManager UpdateNotification;
        public static SoftwareInformations MenuInformations;
        public static FPSCounterPanel FPSCounter;

        /// <summary>
        /// Order matters here: MenuStartButton and MenuUI exist only after this runs, and
        /// MotionVRObjects dereferences MenuStartButton and MenuHead.
        /// </summary>
        static partial void MenuObjects()
        {
            MenuSettings = Add<Settings>("Settings");

            // Cameras: the VR head (the patient camera) and the second screen's camera.
            GameObject head = Obj("Camera (head)", Obj("[CameraRig]").transform);
            // The MainCamera tag is what Unity's Camera.main looks up, so the head camera is the
            // one returned there.
            head.tag = "MainCamera";
            head.AddComponent<Camera>();
            // The head sits 1.6 m above its rig. The second screen camera below sits at the same
            // height, 3 m behind.
            head.transform.localPosition = new Vector3(0, 1.6f, 0);
            MenuHead = head.transform;
            GameObject second = Obj("SecondScreenCamera");
            // targetDisplay is zero-based in Unity, so 1 renders to the second display.
            second.AddComponent<Camera>().targetDisplay = 1;
            second.transform.position = new Vector3(0, 1.6f, -3);
            SecondScreenCamera = second.transform;
            Multidisplay = Add<MultidisplayManager>("MultidisplayManager");
            Multidisplay.mainCamera = MenuHead;
            Multidisplay.secondScreenCamera = SecondScreenCamera;

            MenuParameters = Add<ParametersManager>("ParametersManager");
            // The parameter IDs "Mode" and "Speed" must match the parameterName given to MenuMode
            // and MenuSpeed in MenuSessionSettings. The Speed range 0.3 to 0.6 with 0.45 repeats
            // the MenuSpeed block's numbers, so changing one means changing the other.
            MenuParameters.parameters = new List<Param>
            {
                new Param
                {
                    // The three dropdown terms follow the same order as the options Head, Back,
                    // Feet added to the dropdown, so an index means the same entry in both.
                    parameterID = "Mode", parameterType = Param.ParameterType.DROPDOWN, parameterName = MenuTerms("Mode", "Mode"),
                    valueDropdown = new DropdownParameter { dropdownElements = new List<TranslatedTermList> { MenuTerms("Head", "Tête"), MenuTerms("Back", "Dos"), MenuTerms("Feet", "Pieds") } },
                },
                new Param
                {
                    parameterID = "Speed", parameterType = Param.ParameterType.SLIDER, parameterName = MenuTerms("Speed", "Vitesse"),
                    valueSlider = new SliderParameter { minValue = 0.3f, maxValue = 0.6f, value = 0.45f }, parameterSuffixe = Param.Suffixe.VITESSE_M_S,
                },
            };

            GameObject events = Obj("EventSystem");
            // Unity UI controls get no pointer or navigation events unless an EventSystem exists
            // in the scene.
            events.AddComponent<UnityEngine.EventSystems.EventSystem>();

            // The menu canvas: header, tab strip and tab panels (the strip finds its panels as the
            // third child of its parent), then the buttons.
            GameObject canvas = Obj("Menu");
            canvas.AddComponent<Canvas>();
            Transform header = Obj("Header", canvas.transform).transform;
            Transform strip = Obj("LeftPanel", canvas.transform).transform;
            Transform panels = Obj("Panels", canvas.transform).transform;

            MainMenu = header.gameObject.AddComponent<MainMenu>();
            MainMenu.softwareNameEnglish = Application.productName;
            MainMenu.softwareNameFrench = "Programme";
            MainMenu.softwareVersion = Application.version;
            MainMenu.softwareLogo = new Sprite { name = "Logo" };
            MainMenu.productUID_static = "(01)00000000000000(8012){v1}.{v2}.{v3}";
            // The update popup below shows changeLogs[0], so this list must hold at least one
            // entry.
            MainMenu.changeLogs = new List<MainMenu.Log> { new MainMenu.Log { softwareVersion = Application.version, informations = "First version" } };
            MainMenu.sprite_logo = Add<Image>("Logo", header);
            MainMenu.sprite_logo.gameObject.AddComponent<LogoIdleAnimation>();
            MainMenu.text_softwareName = Label("SoftwareName", header);
            MainMenu.text_softwareVersion = Label("SoftwareVersion", header);
            MainMenu.text_productUID = Label("ProductUID", header);
            // AddNewMenu and AddNewShortcuts below add their tabs and panels under these two
            // containers. They must be set before those calls.
            MainMenu.content_button = strip;
            MainMenu.content_panel = panels;

            // Templates stand for the prefabs: kept out of play under an inactive holder.
            Transform templates = Obj("Templates", canvas.transform, false).transform;
            GameObject tab = Button("TabButton", templates).gameObject;
            tab.AddComponent<Image>();
            UI_Button tabStyle = tab.AddComponent<UI_Button>();
            tabStyle.color = UIConstants.DarkGrey;
            tabStyle.colorHover = UIConstants.Grey;
            tabStyle.colorActive = UIConstants.Blue;
            // Hover, active and idle colours are set on the template, so every tab made from it
            // shares them.
            MainMenu.template_button = tab;
            MainMenu.template_panel = Obj("TabPanel", templates);
            GameObject shortcutsTemplate = Obj("TabPanelShortcuts", templates);
            UI_Raccourcis pages = shortcutsTemplate.AddComponent<UI_Raccourcis>();
            pages.content = Obj("Pages", shortcutsTemplate.transform);
            string[] shortcuts = { "F : FPS", "C : Recenter", "Escape : Quit" };
            // Page names are one-based: i = 0 gives "Page1" holding "F : FPS", and the three
            // shortcuts give Page1 to Page3.
            for (int i = 0; i < shortcuts.Length; i++) Label("Page" + (i + 1), pages.content.transform, shortcuts[i]);
            pages.leftArrow = Button("Previous", shortcutsTemplate.transform, "<").gameObject;
            pages.rightArrow = Button("Next", shortcutsTemplate.transform, ">").gameObject;
            MainMenu.template_panelShotcuts = shortcutsTemplate;

            // Runs only after every template and container field above is assigned.
            MainMenu.AddNewMenu("Session");
            MainMenu.AddNewShortcuts("Shortcuts");
            // UI_LeftPanel is added only once AddNewMenu and AddNewShortcuts have filled the
            // strip.
            MenuTabs = strip.gameObject.AddComponent<UI_LeftPanel>();
            // Every child of the strip must carry both UI_Button and Button, as the tab template
            // does. A child without them fails here.
            foreach (Transform button in strip)
            {
                UI_Button style = button.GetComponent<UI_Button>();
                button.GetComponent<Button>().onClick.AddListener(style.SetClick);
            }
            // Transform.Find returns null when no child has that name, so these lookups rely on
            // the panel names the two Add calls produce. The arrows wired here are those of the
            // panel found under Panels.
            MenuShortcuts = panels.Find("Panel_Shortcuts").GetComponent<UI_Raccourcis>();
            MenuShortcuts.leftArrow.GetComponent<Button>().onClick.AddListener(MenuShortcuts.Previous);
            MenuShortcuts.rightArrow.GetComponent<Button>().onClick.AddListener(MenuShortcuts.Next);

            // Must run before the MenuField call and the OnStartEvent listener below, both of
            // which use MenuUI.
            MenuSessionSettings(panels.Find("Panel_Session"));

            // The lambda captures this local, so a later reassignment of the static MainMenu does
            // not change which menu the start button calls. GameIndex is read only when the button
            // is clicked.
            MainMenu menu = MainMenu;
            MenuStartButton = Button("StartButton", canvas.transform, "Start", () => menu.StartButton(GameIndex));
            MenuQuitButton = Button("QuitButton", canvas.transform, "Quit", MainMenu.QuitButton);
            // Hands the start button to MenuUIManager's private field, using the same reflection
            // helper as the session tab.
            MenuField(MenuUI, "_startButton", MenuStartButton);

            GameObject popup = Obj("UpdatePopup", canvas.transform);
            // The popup text is built once here from the first change log, not refreshed later.
            Label("Text", popup.transform, "Version " + Application.version + " : " + MainMenu.changeLogs[0].informations);
            Button("Close", popup.transform, "OK", () => popup.SetActive(false));
            UpdateNotification = Add<UpdateNotificationManager>("UpdateNotificationManager");
            UpdateNotification.NotificationPopUp = popup;
            UpdateNotification.MainMenu = MainMenu;

            MenuInformations = Add<SoftwareInformations>("SoftwareInformations");
            MenuInformations.softwareName_EN = MainMenu.softwareNameEnglish;
            MenuInformations.softwareName_FR = MainMenu.softwareNameFrench;
            MenuInformations.softwareVersion = Application.version;

            GameObject fps = Obj("FPSCounter");
            fps.AddComponent<DontDestroyOnLoad>();
            FPSCounter = fps.AddComponent<FPSCounterPanel>();
            Label("Label", fps.transform, "FPS");
            FPSCounter.TextValue = Label("Value", fps.transform);

            // MenuUI.Calibrate is bound as a method group, so MenuUI must already be set by
            // MenuSessionSettings at this point.
            Add<OnStartEvent>("OnStartEvent").onStart.AddListener(MenuUI.Calibrate);
        }

        /// <summary>The session settings tab: MenuUIManager and the controls whose events call it.</summary>
        static void MenuSessionSettings(Transform panel)
        {
            GameObject root = Obj("SessionSettings", panel);
            MenuUI = root.AddComponent<MenuUIManager>();
            // A local copy keeps the listener lines short. Every setter below is bound to this one
            // MenuUIManager instance.
            MenuUIManager ui = MenuUI;

            GameObject mode = Obj("Mode", root.transform);
            MenuMode = mode.AddComponent<DropdownBlock>();
            MenuMode.Dropdown_AttachedDropdown = Add<Dropdown>("Dropdown", mode.transform);
            MenuMode.Dropdown_AttachedDropdown.captionText = Label("Label", MenuMode.Dropdown_AttachedDropdown.transform);
            MenuMode.Dropdown_AttachedDropdown.AddOptions(new List<string> { "Head", "Back", "Feet" });
            MenuMode.controlledByParameterManager = true;
            MenuMode.parameterName = "Mode";
            // Dropdown changes reach MenuUIManager.SetMode through the block's own OnValueChanged
            // event, not the Dropdown's event directly.
            MenuMode.OnValueChanged.AddListener(ui.SetMode);

            // The amplitude slider starts on the Head settings because Head is the dropdown's
            // first option.
            SliderSettings head = Variables.amplitudeSliderSettings[Variables.Mode.Head];
            MenuAmplitude = MenuBlock("Amplitude", root.transform, head.Min, head.Max, head.Value, head.Format, Param.Suffixe.AMGLE_DEG, ui.SetAmplitude);
            GameObject info = Obj("Info", MenuAmplitude.transform);
            info.AddComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f, 0.5f);
            MenuInfo = info.AddComponent<Popup>();
            GameObject infoText = Label("Popup", info.transform, "Head and Back: angle; Feet: shift of the centre of pressure").gameObject;
            // Popup's fields are private, so the text object and the icon image are handed over by
            // field name.
            MenuField(MenuInfo, "_popup", infoText);
            MenuField(MenuInfo, "_image", info.GetComponent<Image>());

            MenuSpeed = MenuBlock("Speed", root.transform, 0.3f, 0.6f, 0.45f, "F2", Param.Suffixe.NONE, ui.SetSpeed);
            MenuSpeed.controlledByParameterManager = true;
            MenuSpeed.parameterName = "Speed";
            // The lateral speed block is not kept in a static field. Only its listener to
            // SetLateralSpeed keeps it in use.
            MenuBlock("LateralSpeed", root.transform, 0, 1, 0.5f, "F2", Param.Suffixe.NONE, ui.SetLateralSpeed);
            MenuDoorSize = MenuBlock("DoorSize", root.transform, 0, 1, 0, "F2", Param.Suffixe.NONE, ui.SetDoorSize);
            MenuDoorLength = MenuBlock("DoorLength", root.transform, 0, 1, 1, "F2", Param.Suffixe.NONE, ui.SetDoorLength);
            // The last door range is a third of the Head amplitude, clamped to 0 to 20. For
            // example, a value of 30 gives 10 and a range of -10 to 10, and 90 gives 30, which is
            // clamped to 20. A negative value collapses the range to 0.
            float lastDoor = Mathf.Clamp(head.Value / 3, 0, 20);
            MenuLastDoor = MenuBlock("LastDoor", root.transform, -lastDoor, lastDoor, 0, "F1", Param.Suffixe.AMGLE_DEG, ui.SetLastDoor);
            MenuTimer = MenuToggle("Timer", root.transform, false, ui.SetTimerOption);
            // Duration is the only block with whole numbers: 0 to 3600 seconds, starting at 300,
            // which is five minutes.
            MenuDuration = MenuBlock("Duration", root.transform, 0, 3600, 300, "F0", Param.Suffixe.TEMPS_S, ui.SetDuration, true);
            MenuHoldingTime = MenuBlock("HoldingTime", root.transform, 0, 10, 3, "F1", Param.Suffixe.TEMPS_S, ui.SetHoldingTime);
            MenuRestTime = MenuBlock("RestTime", root.transform, 0, 10, 1, "F1", Param.Suffixe.TEMPS_S, ui.SetRestTime);
            MenuHeightOffset = MenuBlock("HeightOffset", root.transform, -50, 50, 0, "F0", Param.Suffixe.DISTANCE_CM, ui.SetHeightOffset);

            MenuEnvironment = MenuToggle("Environment", root.transform, true, ui.SetToggleEnvironnement);
            UIEnabler enabler = MenuEnvironment.gameObject.AddComponent<UIEnabler>();
            enabler.selectables.Add(MenuEnvironment);
            // Checkmark and Label are the child names MenuToggle gives each toggle. Find returns
            // null if those names change.
            enabler.fillImages.Add(MenuEnvironment.transform.Find("Checkmark").GetComponent<Image>());
            enabler.texts.Add(MenuEnvironment.transform.Find("Label").GetComponent<Text>());
            MenuSmooth = MenuToggle("Smooth", root.transform, false, ui.SetSmooth);

            GameObject height = Obj("PatientHeight", root.transform);
            Label("Label", height.transform, "Patient height (cm)");
            MenuPatientHeight = Add<InputField>("PatientHeightField", height.transform);
            MenuPatientHeight.gameObject.AddComponent<Image>();
            // onValueChanged passes the raw text on every edit, so SetPatientHeight receives
            // partial input while the user types.
            MenuPatientHeight.onValueChanged.AddListener(ui.SetPatientHeight);
            MenuCalibrateButton = Button("CalibrateButton", height.transform, "Calibrate", ui.Calibrate);

            // These private MenuUIManager fields are set by name. A misspelt name makes GetField
            // return null and the SetValue call throw.
            MenuField(ui, "_sessionDurationObject", MenuDuration.gameObject);
            MenuField(ui, "_timer", MenuTimer);
            MenuField(ui, "_environment", MenuEnvironment);
            MenuField(ui, "_gLastDoor", MenuLastDoor);
            MenuField(ui, "_gAmplitude", MenuAmplitude);
            MenuField(ui, "_patientHeightBlock", height);
            MenuField(ui, "_patientHeightField", MenuPatientHeight);
            MenuField(ui, "_patientCamera", MenuHead);
        }

        /// <summary>A slider block (label, slider, value text) whose slider reports to the block.</summary>
        static SliderBlock MenuBlock(string name, Transform parent, float min, float max, float value, string format,
            Param.Suffixe suffixe, UnityAction<float> onChanged, bool wholeNumbers = false)
        {
            GameObject go = Obj(name, parent);
            Label("Name", go.transform, name);
            Slider slider = Add<Slider>("Slider", go.transform);
            // The range is set before the value because Unity's Slider clamps value to its current
            // range. Setting 300 first with the default maximum of 1 would leave 1.
            slider.maxValue = max;
            slider.minValue = min;
            // wholeNumbers is set before the value too, so the initial value is rounded when the
            // slider holds whole numbers.
            slider.wholeNumbers = wholeNumbers;
            slider.value = value;
            SliderBlock block = go.AddComponent<SliderBlock>();
            // The block keeps its own copy of the range and start value, separate from the
            // Slider's.
            block.sliderParameter = new SliderParameter { minValue = min, maxValue = max, value = value, wholeNumbers = wholeNumbers };
            block.suffixe = suffixe;
            block.format = format;
            block.Slider_AttachedSlider = slider;
            block.Text_AttachedText = Label("Value", go.transform);
            // Events flow from the slider to SliderBlock.SetSliderValue, then to the block's
            // OnValueChanged, then to the MenuUIManager setter. The value was set before these
            // listeners exist, so building the menu calls no setter.
            slider.onValueChanged.AddListener(block.SetSliderValue);
            block.OnValueChanged.AddListener(onChanged);
            return block;
        }

        static Toggle MenuToggle(string name, Transform parent, bool isOn, UnityAction<bool> onChanged)
        {
            Toggle toggle = Add<Toggle>(name, parent);
            // isOn is set before the listener is added, so the initial state does not call
            // onChanged.
            toggle.isOn = isOn;
            // Child names Checkmark and Label are looked up by name in MenuSessionSettings for the
            // Environment toggle's UIEnabler.
            Add<Image>("Checkmark", toggle.transform);
            Label("Label", toggle.transform, name);
            toggle.onValueChanged.AddListener(onChanged);
            return toggle;
        }

        /// <summary>
        /// Builds a two-entry term list with the language keys "English" and "French".
        /// </summary>
        static TranslatedTermList MenuTerms(string english, string french) => new TranslatedTermList
        {
            translatedTerms = new List<TranslatedTerm>
            {
                new TranslatedTerm { language = "English", translation = english },
                new TranslatedTerm { language = "French", translation = french },
            }
        };

        /// <summary>Sets a serialized private field, as the scene file holds it.</summary>
        static void MenuField(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
