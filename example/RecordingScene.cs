// Scene 0's recorder and information panel: the DataRecorder (one CSV row a frame while it
// records), the information panel (InformationPanel_UIManager: FPS average, the developer options
// bound to GlobalSettings, the recording options with the StaticVR raw/smoothed and MotionVR
// toggles, the folder field with its Browse button, the start and stop buttons) and the REC badge
// shown while recording (InformationPanel_SubUIManager). GlobalSettings is StaticVRScene.cs's.
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The components built here are kept in static fields, which RecordingObjects sets again
        /// on each build of the menu, so after a rebuild they point at the newest objects.
        /// </summary>
        public static DataRecorder Recorder;
        public static InformationPanel_UIManager InformationPanel;
        public static InformationPanel_SubUIManager RecordingBadge;

        /// <summary>
        /// MenuContent calls this after StaticVRObjects, so the GlobalSettings that the developer
        /// options work with already exists when this part is built.
        /// </summary>
        static partial void RecordingObjects()
        {
            // The recorder is a top-level object of its own, apart from the canvas, so hiding the
            // panel's objects does not touch it.
            Recorder = Add<DataRecorder>("DataRecorder");

            Transform canvas = Add<Canvas>("InformationPanel").transform;
            // The manager sits on the canvas object itself, and the local ui and the static
            // InformationPanel refer to the same component.
            InformationPanel_UIManager ui = InformationPanel = canvas.gameObject.AddComponent<InformationPanel_UIManager>();
            ui.Text_ExecutionSpeed = Label("Text_ExecutionSpeed", canvas);

            // Each toggle's label Text is a child of the toggle, and each toggle's onValueChanged
            // passes its new bool straight to the matching manager method. For example, turning on
            // Toggle_EnableDeveloperOptions calls ToggleDeveloperOptions(true).
            Transform options = Obj("AdditionnalOptions", canvas).transform;
            ui.Text_AdditionnalOptions = Label("Title", options);
            ui.Toggle_EnableDeveloperOptions = Add<Toggle>("Toggle_EnableDeveloperOptions", options);
            ui.Text_EnableDeveloperOptions = Label("Label", ui.Toggle_EnableDeveloperOptions.transform);
            ui.Toggle_EnableDeveloperOptions.onValueChanged.AddListener(ui.ToggleDeveloperOptions);
            ui.Toggle_DisplayGraphics = Add<Toggle>("Toggle_DisplayGraphics", options);
            ui.Text_ToggleGraphics = Label("Label", ui.Toggle_DisplayGraphics.transform);
            ui.Toggle_DisplayGraphics.onValueChanged.AddListener(ui.ToggleShowGraphics);
            ui.Toggle_DisplayState = Add<Toggle>("Toggle_DisplayState", options);
            ui.Text_ToggleState = Label("Label", ui.Toggle_DisplayState.transform);
            ui.Toggle_DisplayState.onValueChanged.AddListener(ui.TogglePortsState);

            // Panel_Recording holds the GameObject, and its transform is the parent of the
            // recording options that follow.
            Transform recording = (ui.Panel_Recording = Obj("Panel_Recording", canvas)).transform;
            ui.Text_RecordSettings = Label("Title", recording);
            ui.Text_StaticVR = Label("StaticVR", recording);
            // The raw and smoothed toggles sit under the StaticVR label and the platform toggle
            // under the MotionVR label. None of these toggles gets a listener here.
            ui.Toggle_RecordRawData = Add<Toggle>("Toggle_RawData", recording);
            ui.Text_RawData = Label("Label", ui.Toggle_RecordRawData.transform);
            ui.Toggle_RecordSmoothData = Add<Toggle>("Toggle_SmoothData", recording);
            ui.Text_SmoothData = Label("Label", ui.Toggle_RecordSmoothData.transform);
            ui.Text_MotionVR = Label("MotionVR", recording);
            ui.Toggle_RecordPlatformData = Add<Toggle>("Toggle_PlatformData", recording);
            ui.Text_PlatformData = Label("Label", ui.Toggle_RecordPlatformData.transform);

            ui.Text_SaveAs = Label("SaveAs", recording);
            // The placeholder Text is a child of the input field.
            ui.InputField_Path = Add<InputField>("InputField_Path", recording);
            ui.Text_Placeholder = Label("Placeholder", ui.InputField_Path.transform);
            // Buttons are made with empty text, and their Text is then looked up among the
            // children. GetComponentInChildren returns null when there is none, so these Text
            // fields would be null.
            ui.Button_Browse = Button("Button_Browse", recording, "", ui.BrowseAndSetFolder);
            ui.Text_Parcourir = ui.Button_Browse.GetComponentInChildren<Text>();
            ui.startRecordingButton = Button("Button_StartRecording", recording, "", ui.StartRecording);
            ui.Text_StartRecording = ui.startRecordingButton.GetComponentInChildren<Text>();
            // The manager takes the stop button as a GameObject, so the Button component itself
            // stays a local.
            Button stop = Button("Button_StopRecording", recording, "", ui.StopRecording);
            ui.Button_StopRecording = stop.gameObject;
            ui.Text_StopRecording = stop.GetComponentInChildren<Text>();

            // The badge is a child of the panel's canvas. Its RecordingPanel child holds the text
            // and the REC image, so the panel can be shown or hidden as one unit.
            RecordingBadge = Add<InformationPanel_SubUIManager>("RecordingBadge", canvas);
            RecordingBadge.RecordingPanel = Obj("RecordingPanel", RecordingBadge.transform);
            RecordingBadge.Text_Recording = Label("Text_Recording", RecordingBadge.RecordingPanel.transform);
            RecordingBadge.Image_Rec = Add<Image>("Image_Rec", RecordingBadge.RecordingPanel.transform);
        }
    }
}
