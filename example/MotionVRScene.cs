// Scene 0's motion platform (MotionVR): the MotionVR_Manager (kept across loads by its own Awake;
// its systems, factors and user settings as the serializer fills them), the MotionVR_Controller fed
// by the head camera, the MotionVR tab of the platform drawer (MotionVR_UIManager, on the MotionVR
// canvas: state and search button, global and per-axis factor sliders with feedback and preview
// texts, the preview with MotionVR_AxisFeedBack's cursors, the presets and options, the
// information hovers and the shutdown popup; MotionVR_UI_FactorSettings on the same sliders), the
// MotionVR sub panel and amplitude presets in the sub panel column (MotionVR_SubUIManager), the
// emergency stop and restart buttons with their popup (EmergencyButtons_UIManager) and the
// initialisation overlay over the menu's start button (StartButtonBlocker). The drawer and the
// column are StaticVRScene.cs's (MainPlatformPanel, SubPlatformPanel).
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Example
{
    public static partial class Scenes
    {
        public static MotionVR_Manager MotionVRManager;
        public static MotionVR_Controller MotionVRController;
        public static MotionVR_UIManager MotionVRPanel;
        public static MotionVR_SubUIManager MotionVRSubPanel;
        public static MotionVR_AxisFeedBack MotionVRFeedback;
        public static MotionVR_UI_FactorSettings MotionVRFactorSettings;
        public static EmergencyButtons_UIManager MotionVREmergency;
        public static StartButtonBlocker MotionVRStartBlocker;
        public static Button MotionVRParkButton, MotionVRCenteredButton, MotionVRRegularButton, MotionVRSearchButton;
        public static Button MotionVRStopButton, MotionVRRestartButton;
        public static Button[] MotionVRAmplitudePresets;

        /// <summary>Amplitudes of the sub panel's preset buttons.</summary>
        public static readonly float[] MotionVRAmplitudes = { 0.25f, 0.5f, 0.75f, 1f };

        /// <summary>
        /// Dereferences MenuHead, MenuStartButton, MainPlatformPanel and SubPlatformPanel, so the
        /// menu and StaticVRScene.cs objects must already be built.
        /// </summary>
        static partial void MotionVRObjects()
        {
            MotionVRManager = Add<MotionVR_Manager>("MotionVR_Manager");

            MotionVRController = Add<MotionVR_Controller>("MotionVR_Controller");
            MotionVRController.targetTransform = MenuHead;
            // Vector3 is a struct, so this stores the head's world position at build time. Later
            // head movement does not change basePosition.
            MotionVRController.basePosition = MenuHead.position;

            GameObject canvas = Obj("MotionVR");
            canvas.AddComponent<Canvas>();
            MotionVRPlatformPanel(canvas.transform, MainPlatformPanel.settingsPanel);
            MotionVRSubPanelObjects(SubPlatformPanel);
            MotionVREmergencyObjects(canvas.transform);

            // The overlay over the menu's start button while the platform initialises.
            GameObject blocker = Obj("StartButtonBlocker", MenuStartButton.transform.parent);
            GameObject content = Obj("Content", blocker.transform, false);
            content.AddComponent<Image>();
            MotionVRStartBlocker = blocker.AddComponent<StartButtonBlocker>();
            MotionVRStartBlocker.content = content;
            MotionVRStartBlocker.MainText = Label("MainText", content.transform);
            MotionVRStartBlocker.SubText = Label("SubText", content.transform);
        }

        static void MotionVRPlatformPanel(Transform canvas, Transform settingsPanel)
        {
            // The manager stays active while its panel (the MotionVR tab) is hidden.
            MotionVR_UIManager ui = MotionVRPanel = Add<MotionVR_UIManager>("MotionVR_UIManager", canvas);
            // The tab panel is parented under the drawer's settings panel, while its manager lives
            // on the MotionVR canvas.
            Transform panel = (ui.mainPanel = Obj("Panel_MotionVR", settingsPanel, false)).transform;

            Transform state = Obj("State", panel).transform;
            ui.TextPlatformState = Label("StateText", state);
            MotionVRSearchButton = ui.ButtonPlatformState = Button("SearchButton", state, "", ui.StartPlatform);
            // Passing true lets GetComponentInChildren find the button's Text even while it is
            // inactive.
            ui.TextButtonPlatformState = ui.ButtonPlatformState.GetComponentInChildren<Text>(true);

            Transform settings = Obj("MovementSettings", panel).transform;
            ui.TextTitleMovementSettings = Label("Title", settings);
            ui.settingsInformations = ui.TextTitleMovementSettings.gameObject.AddComponent<UIElementHover>();
            // Each axis row holds a label, a slider and a feedback text. A Unity Slider defaults
            // to a 0 to 1 range, so starting at 1 puts every factor at its maximum.
            Slider FactorSlider(string axis, out Text label, out Text feedback)
            {
                Transform row = Obj(axis, settings).transform;
                label = Label("Label", row);
                Slider slider = Add<Slider>("Slider", row);
                slider.value = 1f;
                feedback = Label("Feedback", row);
                return slider;
            }
            // The out arguments write the row's texts straight into the manager's fields.
            ui.SliderGlobal = FactorSlider("Global", out ui.TextGlobalLabel, out ui.TextGlobalFeedback);
            ui.SliderFront = FactorSlider("Front", out ui.TextFrontLabel, out ui.TextFrontFeedback);
            ui.SliderRear = FactorSlider("Rear", out ui.TextRearLabel, out ui.TextRearFeedback);
            ui.SliderLeft = FactorSlider("Left", out ui.TextLeftLabel, out ui.TextLeftFeedback);
            ui.SliderRight = FactorSlider("Right", out ui.TextRightLabel, out ui.TextRightFeedback);
            // In the hierarchy, Top and Bottom are named Up and Down, matching the factor
            // settings' Up and Down fields.
            ui.SliderTop = FactorSlider("Up", out ui.TextTopLabel, out ui.TextTopFeedback);
            ui.SliderBottom = FactorSlider("Down", out ui.TextBottomLabel, out ui.TextBottomFeedback);

            // MotionVR_UI_FactorSettings references the same seven slider instances as
            // MotionVR_UIManager, so both components see one set of values.
            MotionVRFactorSettings = settings.gameObject.AddComponent<MotionVR_UI_FactorSettings>();
            MotionVRFactorSettings.Slider_Factor_Global = ui.SliderGlobal;
            MotionVRFactorSettings.Slider_Factor_Front = ui.SliderFront;
            MotionVRFactorSettings.Slider_Factor_Rear = ui.SliderRear;
            MotionVRFactorSettings.Slider_Factor_Left = ui.SliderLeft;
            MotionVRFactorSettings.Slider_Factor_Right = ui.SliderRight;
            MotionVRFactorSettings.Slider_Factor_Up = ui.SliderTop;
            MotionVRFactorSettings.Slider_Factor_Down = ui.SliderBottom;

            Transform preview = Obj("Preview", panel).transform;
            ui.TextTitlePreview = Label("Title", preview);
            ui.previewInformations = ui.TextTitlePreview.gameObject.AddComponent<UIElementHover>();
            ui.ImagePlatformState = Add<Image>("PlatformState", preview);
            ui.TextFrontPreview = Label("FrontPreview", preview);
            ui.TextRearPreview = Label("RearPreview", preview);
            ui.TextLeftPreview = Label("LeftPreview", preview);
            ui.TextRightPreview = Label("RightPreview", preview);
            ui.TextTopPreview = Label("UpPreview", preview);
            ui.TextBottomPreview = Label("DownPreview", preview);
            // The axis feedback is built inside the Preview group, so its cursors and texts appear
            // with the preview.
            MotionVRAxisFeedback(preview);

            Transform options = Obj("Options", panel).transform;
            ui.TextTitleOptions = Label("Title", options);
            ui.optionsInformations = ui.TextTitleOptions.gameObject.AddComponent<UIElementHover>();
            MotionVRParkButton = Button("ParkButton", options, "", ui.SetToParkPosition);
            MotionVRCenteredButton = Button("CenteredButton", options, "", ui.SetToCenteredPosition);
            MotionVRRegularButton = Button("RegularButton", options, "", ui.SetToRegularPosition);
            // The panel's order: each button is off only in its own position (Regular: while running).
            ui.presetButtons = new[] { MotionVRParkButton, MotionVRRegularButton, MotionVRCenteredButton };
            ui.TextButtonPark = MotionVRParkButton.GetComponentInChildren<Text>(true);
            ui.TextButtonCentered = MotionVRCenteredButton.GetComponentInChildren<Text>(true);
            ui.TextButtonRegular = MotionVRRegularButton.GetComponentInChildren<Text>(true);
            ui.ToggleManuallyControlled = Add<Toggle>("ManualControl", options);
            // Both option toggles report straight to the manager's setters, without a block in
            // between.
            ui.ToggleManuallyControlled.onValueChanged.AddListener(ui.SetControlledByUser);
            ui.TextToggleManualControl = Label("Label", ui.ToggleManuallyControlled.transform);
            ui.ToggleFlexibleMode = Add<Toggle>("FlexibleMode", options);
            ui.ToggleFlexibleMode.onValueChanged.AddListener(ui.SetFlexibleMode);
            ui.TextToggleFlexibleMode = Label("Label", ui.ToggleFlexibleMode.transform);

            GameObject information = Obj("InformationPanel", canvas, false);
            // Adding a RectTransform replaces the object's plain Transform, which lets sizeDelta
            // give the hover panel its 400 by 200 size.
            ui.informationPanel = information.AddComponent<RectTransform>();
            ui.informationPanel.sizeDelta = new Vector2(400, 200);
            ui.informationPanelTitle = Label("Title", information.transform);
            ui.informationPanelContent = Label("Content", information.transform);

            // The popup is reached through the PopUpInitialization field, though its object is
            // named PopUpShutdown.
            ui.PopUpInitialization = Obj("PopUpShutdown", canvas, false);
            ui.Text_PopUpInitializationHeader = Label("Header", ui.PopUpInitialization.transform);
            ui.Text_PopUpInitializationLabel1 = Label("Label1", ui.PopUpInitialization.transform);
            ui.Text_PopUpInitializationLabel2 = Label("Label2", ui.PopUpInitialization.transform);
        }

        static void MotionVRAxisFeedback(Transform preview)
        {
            // Created under the Preview group, so the cursors and information texts share the
            // preview's layout.
            MotionVR_AxisFeedBack feedback = MotionVRFeedback = Obj("AxisFeedback", preview).AddComponent<MotionVR_AxisFeedBack>();
            Transform area = feedback.transform;
            feedback.area2Axis = Add<UILineRenderer>("Area2Axis", area);
            feedback.cursor2Axis = Obj("Cursor2Axis", area).AddComponent<RectTransform>();
            feedback.area1AxisTop = Add<Slider>("Area1AxisTop", area);
            feedback.area1AxisBottom = Add<Slider>("Area1AxisBottom", area);
            feedback.cursor1Axis = Add<Slider>("Cursor1Axis", area);

            Transform info = Obj("Informations", area).transform;
            feedback.TextInformations = Label("Title", info);
            // Shorthand that parents every information text under the Informations group.
            Text Info(string name) => Label(name, info);
            // Each axis gets a label, a current value and a maximum text: three per axis, eighteen
            // in all.
            feedback.informationFrontLabel = Info("FrontLabel"); feedback.informationFrontValue = Info("FrontValue"); feedback.informationFrontMax = Info("FrontMax");
            feedback.informationRearLabel = Info("RearLabel"); feedback.informationRearValue = Info("RearValue"); feedback.informationRearMax = Info("RearMax");
            feedback.informationLeftLabel = Info("LeftLabel"); feedback.informationLeftValue = Info("LeftValue"); feedback.informationLeftMax = Info("LeftMax");
            feedback.informationRightLabel = Info("RightLabel"); feedback.informationRightValue = Info("RightValue"); feedback.informationRightMax = Info("RightMax");
            feedback.informationTopLabel = Info("UpLabel"); feedback.informationTopValue = Info("UpValue"); feedback.informationTopMax = Info("UpMax");
            feedback.informationBottomLabel = Info("DownLabel"); feedback.informationBottomValue = Info("DownValue"); feedback.informationBottomMax = Info("DownMax");
        }

        static void MotionVRSubPanelObjects(SubPlatformPanel_UIManager column)
        {
            // Assigning the column's field and creating the object happen in the same expression,
            // so the column knows its MotionVR sub panel.
            Transform subPanel = (column.SubPanel_MotionVR = Obj("SubPanel_MotionVR", column.transform)).transform;
            MotionVR_SubUIManager sub = MotionVRSubPanel = subPanel.gameObject.AddComponent<MotionVR_SubUIManager>();
            // The sub panel's private visibility flag is set by name through SetField.
            SetField(sub, "_isVisible", true);
            sub.TextTitleMovementSettings = Label("Title", subPanel);
            sub.TextGlobalLabel = Label("Label", subPanel);
            sub.SliderGlobal = Add<Slider>("Slider", subPanel);
            // As in the main tab, the global slider starts at 1, its default maximum.
            sub.SliderGlobal.value = 1f;
            sub.TextGlobalFeedback = Label("Feedback", subPanel);

            Transform presets = (column.SubPanel_AmplitudePresets_MotionVR = Obj("SubPanel_AmplitudePresets_MotionVR", column.transform)).transform;
            // The button array follows MotionVRAmplitudes, so adding an amplitude adds a button.
            MotionVRAmplitudePresets = new Button[MotionVRAmplitudes.Length];
            for (int i = 0; i < MotionVRAmplitudes.Length; i++)
            {
                // Copying into a local gives each lambda its own value. The loop variable i is
                // shared across iterations, so capturing it would leave every button reading the
                // final i. For example, the second pass gives Preset2 with label "50%" loading
                // 0.5.
                float amplitude = MotionVRAmplitudes[i];
                MotionVRAmplitudePresets[i] = Button("Preset" + (i + 1), presets,
                    (amplitude * 100f).ToString("F0") + "%", () => sub.LoadAmplitudePreset(amplitude));
            }
        }

        static void MotionVREmergencyObjects(Transform canvas)
        {
            EmergencyButtons_UIManager emergency = MotionVREmergency = Add<EmergencyButtons_UIManager>("EmergencyButtons", canvas);
            MotionVRStopButton = Button("EmergencyStop", emergency.transform, "", emergency.SetEmergencyStop);
            MotionVRRestartButton = Button("Restart", emergency.transform, "", emergency.StopEmergencyStop);
            // Each array holds one button and one label, in the same order as the stop and restart
            // buttons above.
            emergency.emergencyStopButtons = new[] { MotionVRStopButton };
            emergency.restartButtons = new[] { MotionVRRestartButton };
            emergency.emergencyStopButtonLabels = new[] { MotionVRStopButton.GetComponentInChildren<Text>(true) };
            emergency.emergencyReleaseButtonLabels = new[] { MotionVRRestartButton.GetComponentInChildren<Text>(true) };
            // The emergency popup is created under the emergency manager with the same false flag
            // as the other hidden holders.
            emergency.emergencyPopUp = Obj("EmergencyPopUp", emergency.transform, false);
            emergency.emergencyPanelHeader = Label("Header", emergency.emergencyPopUp.transform);
            emergency.emergencyPanelContent = Label("Content", emergency.emergencyPopUp.transform);
        }
    }
}
