// Scene 0's force plates (StaticVR): the StaticVR_Manager (kept across loads by its own Awake; its
// user settings and analysis as the serializer fills them), the StaticVR_Controller that activates
// it on start, the GlobalSettings' developer options, and the platform canvas: the drawer
// (MainPlatformPanel_UIManager: settings panel, StaticVR/MotionVR header tabs in a toggle group,
// open/close buttons) holding the StaticVR panel (StaticVR_UIManager: state and search button,
// selected model, raw data with cursors and weights, smooth data with tare button and smoothness
// and sensitivity sliders, the graphs, the ports state, the information hovers, the disconnected
// and tare popups), and the sub panel column (SubPlatformPanel_UIManager with its background and
// vertical layout) holding the StaticVR sub panel (StaticVR_SubUIManager: cursors, total weight,
// tare button). The MotionVR parts of the drawer and sub panel column are MotionVRScene.cs's.
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Static handles to the StaticVR objects. StaticVRObjects sets them again on each menu
        /// build, and the two tare buttons are kept so that their clicks can be reached from
        /// outside.
        /// </summary>
        public static StaticVR_Manager StaticVRManager;
        public static StaticVR_Controller StaticVRController;
        public static GlobalSettings PlatformGlobalSettings;
        public static StaticVR_UIManager StaticVRPanel;
        public static StaticVR_SubUIManager StaticVRSubPanel;
        public static SubPlatformPanel_UIManager SubPlatformPanel;
        public static MainPlatformPanel_UIManager MainPlatformPanel;
        public static Button StaticVRTareButton, StaticVRSubTareButton;

        /// <summary>
        /// The manager, controller and global settings are top-level objects. The drawer is built
        /// before the sub panel column, and both go under the one "Platforms" canvas.
        /// </summary>
        static partial void StaticVRObjects()
        {
            StaticVRManager = Add<StaticVR_Manager>("StaticVR_Manager");
            StaticVRController = Add<StaticVR_Controller>("StaticVR_Controller");
            PlatformGlobalSettings = Add<GlobalSettings>("GlobalSettings");

            GameObject canvas = Obj("Platforms");
            canvas.AddComponent<Canvas>();
            StaticVRDrawer(canvas.transform);
            StaticVRSubPanelObjects(canvas.transform);
        }

        /// <summary>
        /// A plain object given a RectTransform for UI layout. In Unity, adding a RectTransform
        /// replaces the object's Transform, and the RectTransform is returned.
        /// </summary>
        static RectTransform RectObj(string name, Transform parent, bool active = true) => Obj(name, parent, active).AddComponent<RectTransform>();

        /// <summary>
        /// Builds the drawer, its headers and the StaticVR panel, then wires the headers. The
        /// wiring has to come after StaticVRPanelObjects, because it reads StaticVRPanel.mainPanel,
        /// which is only set there.
        /// </summary>
        static void StaticVRDrawer(Transform canvas)
        {
            MainPlatformPanel_UIManager drawer = MainPlatformPanel = Add<MainPlatformPanel_UIManager>("MainPlatformPanel", canvas);
            drawer.settingsPanel = RectObj("SettingsPanel", drawer.transform);
            drawer.settingsPanel.sizeDelta = new Vector2(0, -800);
            // Two buttons call OpenOrClose: one on the drawer and one inside the settings panel.
            // Either one opens or closes the drawer.
            drawer.openOrCloseButton = Button("OpenOrCloseButton", drawer.transform, "", drawer.OpenOrClose);
            drawer.openOrCloseButton_Image = RectObj("Arrow", drawer.openOrCloseButton.transform);
            drawer.openOrCloseButtonPanel = Button("OpenOrCloseButtonPanel", drawer.settingsPanel, "", drawer.OpenOrClose);

            Transform tabs = Obj("Headers", drawer.settingsPanel).transform;
            ToggleGroup group = tabs.gameObject.AddComponent<ToggleGroup>();
            // A local function that captures tabs and group. Each header it makes joins the
            // ToggleGroup, which lets only one header be on at a time, and it gets a label child
            // showing the given text.
            Toggle Header(string name, string label)
            {
                Toggle header = Add<Toggle>(name, tabs);
                header.group = group;
                Label("Label", header.transform, label);
                return header;
            }
            Toggle staticHeader = Header("Header_StaticVR", "StaticVR");
            Toggle motionHeader = Header("Header_MotionVR", "MotionVR");
            // The order fixes the header indices: 0 is StaticVR and 1 is MotionVR.
            drawer.headers = new[] { staticHeader, motionHeader };

            StaticVRPanelObjects(canvas, drawer.settingsPanel);
            // The StaticVR header shows or hides the StaticVR panel with its own on or off value.
            staticHeader.onValueChanged.AddListener(StaticVRPanel.mainPanel.SetActive);
            // MotionVRObjects runs after StaticVRObjects, so MotionVRPanel does not exist yet at
            // this point. The lambda reads it only when the toggle changes and checks it for null,
            // which does nothing if the menu was built without the MotionVR part.
            motionHeader.onValueChanged.AddListener(on => { if (MotionVRPanel != null) MotionVRPanel.mainPanel.SetActive(on); });
        }

        static void StaticVRPanelObjects(Transform canvas, Transform settingsPanel)
        {
            // The manager stays active while its panel (the StaticVR tab) is hidden.
            StaticVR_UIManager ui = StaticVRPanel = Add<StaticVR_UIManager>("StaticVR_UIManager", canvas);
            // mainPanel starts inactive under the settings panel, and the StaticVR header's toggle
            // shows it. The manager on the canvas stays active either way.
            Transform panel = (ui.mainPanel = Obj("Panel_StaticVR", settingsPanel, false)).transform;

            Transform state = Obj("State", panel).transform;
            ui.Text_state = Label("StateLabel", state);
            ui.TextPlatformState = Label("StateText", state);
            ui.ImagePlatformState = Add<Image>("StateImage", state);
            // The search button calls Activate. Its Text is looked up with includeInactive true,
            // so it is found even while the panel is still inactive.
            ui.ButtonPlatformState = Button("SearchButton", state, "", ui.Activate);
            ui.Text_searchButton = ui.ButtonPlatformState.GetComponentInChildren<Text>(true);
            ui.Text_selectedModel = Label("SelectedModel", state);

            Transform raw = Obj("RawData", panel).transform;
            ui.Text_RawData = Label("Title", raw);
            // Each section title carries a UIElementHover, which the manager keeps as that
            // section's information hover.
            ui.rawDataInformations = ui.Text_RawData.gameObject.AddComponent<UIElementHover>();
            Transform platforms = Obj("Platforms", raw).transform;
            // The three raw cursors share one container, and its AspectRatioFitter keeps their
            // common area at a fixed shape.
            ui.aspectRatioFitter = platforms.gameObject.AddComponent<AspectRatioFitter>();
            ui.Cursor_Left = RectObj("CursorLeft", platforms);
            ui.Cursor_Right = RectObj("CursorRight", platforms);
            ui.Cursor_Global = RectObj("CursorGlobal", platforms);
            ui.Text_LeftWeight = Label("LeftWeight", raw);
            ui.Text_RightWeight = Label("RightWeight", raw);
            ui.Text_TotalWeight = Label("TotalWeight", raw);

            Transform smooth = Obj("SmoothData", panel).transform;
            ui.Text_SmoothDataAndSettings = Label("Title", smooth);
            ui.smoothDataInformations = ui.Text_SmoothDataAndSettings.gameObject.AddComponent<UIElementHover>();
            ui.Cursor_Smooth = RectObj("CursorSmooth", smooth);
            StaticVRTareButton = Button("TareButton", smooth, "", ui.Tare);
            ui.Text_translation_Tare = StaticVRTareButton.GetComponentInChildren<Text>(true);
            ui.Text_translation_Lissage = Label("SmoothnessLabel", smooth);
            ui.Slider_Smoothness = Add<Slider>("SmoothnessSlider", smooth);
            // The slider ranges run from 0.1 to 1 for smoothness and from 0.5 to 2 for
            // sensitivity. Each range is set before its listener is added, so any value change
            // caused by the new range reaches no listener.
            ui.Slider_Smoothness.minValue = 0.1f;
            ui.Slider_Smoothness.maxValue = 1f;
            ui.Slider_Smoothness.onValueChanged.AddListener(ui.SetSmoothness);
            ui.Text_Sensitivity = Label("SensitivityLabel", smooth);
            ui.Slider_Sensitivity = Add<Slider>("SensitivitySlider", smooth);
            ui.Slider_Sensitivity.minValue = 0.5f;
            ui.Slider_Sensitivity.maxValue = 2f;
            ui.Slider_Sensitivity.onValueChanged.AddListener(ui.SetSensitivity);

            GameObject graphics = Obj("Graphics", panel);
            // The manager takes arrays of objects, and each array here has one element: the whole
            // Graphics group, or further down the whole PortsState group.
            ui.graphicsGameObjects = new[] { graphics };
            ui.Text_Graphics = Label("Title", graphics.transform);
            ui.graphicsInformations = ui.Text_Graphics.gameObject.AddComponent<UIElementHover>();
            ui.Text_RaxData2 = Label("RawLabel", graphics.transform);
            ui.Text_SmoothData = Label("SmoothLabel", graphics.transform);
            ui.Text_FrontLabel = Label("FrontLabel", graphics.transform);
            ui.Text_RearLabel = Label("RearLabel", graphics.transform);
            ui.Text_LeftLabel = Label("LeftLabel", graphics.transform);
            ui.Text_RightLabel = Label("RightLabel", graphics.transform);
            // Four line renderers: raw and smoothed data, each on the AP and the ML axis.
            ui.lineRendererRaw_AP = Add<UILineRenderer>("RawAP", graphics.transform);
            ui.lineRendererRaw_ML = Add<UILineRenderer>("RawML", graphics.transform);
            ui.lineRendererSmooth_AP = Add<UILineRenderer>("SmoothAP", graphics.transform);
            ui.lineRendererSmooth_ML = Add<UILineRenderer>("SmoothML", graphics.transform);

            GameObject ports = Obj("PortsState", panel);
            ui.portStateGameObjects = new[] { ports };
            ui.Text_PortsStateTitle = Label("Title", ports.transform);
            ui.statesInformations = ui.Text_PortsStateTitle.gameObject.AddComponent<UIElementHover>();
            ui.Text_PortsState = Label("States", ports.transform);

            // The information panel is 400 by 200 and starts inactive. It sits directly under the
            // canvas rather than in the settings panel, so hiding the StaticVR tab does not hide
            // it.
            ui.informationPanel = RectObj("InformationPanel", canvas, false);
            ui.informationPanel.sizeDelta = new Vector2(400, 200);
            ui.informationPanelTitle = Label("Title", ui.informationPanel);
            ui.informationPanelContent = Label("Content", ui.informationPanel);

            // Both popups start inactive under the canvas, with a header and a label each.
            ui.PopUpDisconnected = Obj("PopUpDisconnected", canvas, false);
            ui.Text_PopUpDisconnectedHeader = Label("Header", ui.PopUpDisconnected.transform);
            ui.Text_PopUpDisconnedtedLabel = Label("Label", ui.PopUpDisconnected.transform);
            ui.PopUpTare = Obj("PopUpTare", canvas, false);
            ui.Text_PopUpTareHeader = Label("Header", ui.PopUpTare.transform);
            ui.Text_PopUpTareLabel = Label("Label", ui.PopUpTare.transform);
        }

        /// <summary>
        /// Builds the sub panel column and its StaticVR entry. The column's VerticalLayoutGroup
        /// stacks the sub panels, including the MotionVR one that MotionVRScene.cs adds later.
        /// </summary>
        static void StaticVRSubPanelObjects(Transform canvas)
        {
            GameObject column = Obj("SubPlatformPanel", canvas);
            SubPlatformPanel = column.AddComponent<SubPlatformPanel_UIManager>();
            SubPlatformPanel.SubPanel_BackgroundImage = column.AddComponent<Image>();
            column.AddComponent<VerticalLayoutGroup>();

            GameObject subPanel = SubPlatformPanel.SubPanel_StaticVR = Obj("SubPanel_StaticVR", column.transform);
            StaticVR_SubUIManager sub = StaticVRSubPanel = subPanel.AddComponent<StaticVR_SubUIManager>();
            // The private _isVisible field is set to true through SetField, so the sub panel
            // starts out counted as visible.
            SetField(sub, "_isVisible", true);
            // SubPanel points back at the panel's own GameObject, the same object that
            // SubPlatformPanel.SubPanel_StaticVR holds.
            sub.SubPanel = subPanel;
            sub.Text_Title = Label("Title", subPanel.transform);
            Transform platforms = Obj("Platforms", subPanel.transform).transform;
            sub.aspectRatioFitter = platforms.gameObject.AddComponent<AspectRatioFitter>();
            sub.Cursor_Left = RectObj("CursorLeft", platforms);
            sub.Cursor_Right = RectObj("CursorRight", platforms);
            sub.Cursor_Global = RectObj("CursorGlobal", platforms);
            sub.Text_TotalWeight = Label("TotalWeight", subPanel.transform);
            // This is a second tare button, on the sub panel and calling the sub manager's Tare,
            // apart from the one in the smoothed data section.
            StaticVRSubTareButton = Button("TareButton", subPanel.transform, "", sub.Tare);
            sub.Text_Tare = StaticVRSubTareButton.GetComponentInChildren<Text>();
        }
    }
}
