/*
 * Shows the information panel: a frame-rate readout averaged over recent frames, developer-option
 * toggles and recording controls. Start picks French or English label text once and sets the
 * default save folder. Update runs every frame and copies GlobalSettings and recording state into
 * the toggles. It locks the recording-channel toggles while recording or when their data source is
 * inactive, and enables Start recording only when at least one channel is chosen. The public
 * Toggle methods write developer options back to GlobalSettings, and StartRecording and
 * StopRecording pass the chosen path and channel flags to the DataRecorder singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.MotionVR;

namespace LorreNix.PlatformPackage.UI
{
    public class InformationPanel_UIManager : MonoBehaviour
    {
        [Header ("Misc settings")]
        public Text Text_ExecutionSpeed;

        [Header ("Additionnal options")]
        public Text Text_AdditionnalOptions;
        public Text Text_EnableDeveloperOptions;
        public Toggle Toggle_EnableDeveloperOptions;
        public Toggle Toggle_DisplayGraphics;
        public Toggle Toggle_DisplayState;

        [Header ("Recording options")]
        public GameObject Panel_Recording;
        public Text Text_RecordSettings;
        public Text Text_StaticVR;
        public Text Text_RawData;
        public Text Text_SmoothData;
        public Text Text_MotionVR;
        public Text Text_PlatformData;
        public Text Text_SaveAs;
        public Text Text_Placeholder;
        public Text Text_Parcourir;
        public Text Text_StartRecording;
        public Text Text_StopRecording;
        public Text Text_ToggleGraphics;
        public Text Text_ToggleState;

        public Toggle Toggle_RecordRawData;
        public Toggle Toggle_RecordSmoothData;
        public Toggle Toggle_RecordPlatformData;

        public InputField InputField_Path;

        public Button Button_Browse;
        public GameObject Button_StopRecording;

        //translations
        private string translation_executionSpeed;

        private string translation_additionnalSettings;
        private string translation_enableDevOptions;

        private string translation_recordingData;
        private string translation_staticVR;
        private string translation_rawData;
        private string translation_smoothData;
        private string translation_motionVR;
        private string translation_platformData;
        private string translation_saveAs;
        private string translation_placeholder;
        private string translation_browse;
        private string translation_startRecording;
        private string translation_stopRecording;
        private string translation_displayGraphics;
        private string translation_displayStates;

        /// <summary>
        /// Rolling window of at most 10 non-zero frame durations, oldest first, which GetFPSString
        /// averages.
        /// </summary>
        private List<float> _deltaTimes = new List<float> ();

        private InformationPanel_SubUIManager[] informationPanel_SubUIManagers;

        public Button startRecordingButton;

        private void Start ()
        {
            // Looked up only if not already set; the empty-array fallback below keeps the field
            // non-null for later code.
            if (informationPanel_SubUIManagers == null)
            {
                informationPanel_SubUIManagers = FindObjectsOfType<InformationPanel_SubUIManager> ();
            }

            if (informationPanel_SubUIManagers == null)
            {
                informationPanel_SubUIManagers = new InformationPanel_SubUIManager[0];
            }

            // Must run before the label assignments, because the translation fields stay null
            // until Translations fills them.
            Translations ();

            Text_AdditionnalOptions.text = translation_additionnalSettings;
            Text_RecordSettings.text = translation_recordingData;
            Text_EnableDeveloperOptions.text = translation_enableDevOptions;

            Text_StaticVR.text = translation_staticVR;
            Text_RawData.text = translation_rawData;
            Text_SmoothData.text = translation_smoothData;

            Text_MotionVR.text = translation_motionVR;
            Text_PlatformData.text = translation_platformData;

            Text_SaveAs.text = translation_saveAs;
            Text_Placeholder.text = translation_placeholder;
            Text_Parcourir.text = translation_browse;

            Text_StartRecording.text = translation_startRecording;
            Text_StopRecording.text = translation_stopRecording;

            // The default save folder is the user's Desktop; BrowseAndSetFolder or typing in the
            // field can replace it.
            InputField_Path.text = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
            Button_Browse.transform.GetComponentInChildren<Text> ().text = translation_browse;

            Text_ToggleGraphics.text = translation_displayGraphics;
            Text_ToggleState.text = translation_displayStates;
        }

        private void Update ()
        {
            // Zero-length frames, such as when Time.timeScale is 0, are skipped so they cannot
            // pull the average down.
            if (Time.deltaTime > 0)
            {
                _deltaTimes.Add (Time.deltaTime);
            }

            // Drops the oldest entries at index 0 so only the newest 10 frames count toward the
            // readout.
            while (_deltaTimes.Count > 10)
            {
                _deltaTimes.RemoveAt (0);
            }

            Text_ExecutionSpeed.text = translation_executionSpeed + " <b>" + GetFPSString () + "</b>";

            // The stop button exists only while a recording is running.
            Button_StopRecording.SetActive (DataRecorder.GetSingleton ().IsRecording ());

            // Settings are pushed into the toggles every frame, so changes made elsewhere show
            // here; the Toggle methods below carry user changes back.
            Toggle_EnableDeveloperOptions.isOn = GlobalSettings.Instance.developerOptionsEnabled;

            // The graphics and port-state toggles can be edited only while developer options are
            // on.
            Toggle_DisplayGraphics.interactable = GlobalSettings.Instance.developerOptionsEnabled;
            Toggle_DisplayGraphics.isOn = GlobalSettings.Instance.developerOption_GraphicsEnabled;

            Toggle_DisplayState.interactable = GlobalSettings.Instance.developerOptionsEnabled;
            Toggle_DisplayState.isOn = GlobalSettings.Instance.developerOption_PortStatesEnabled;

            // Channel choices are frozen during a recording. Raw and smooth data also need
            // StaticVR to be active.
            Toggle_RecordRawData.interactable = !DataRecorder.GetSingleton ().IsRecording () && StaticVR_Manager.IsActive ();
            Toggle_RecordSmoothData.interactable = !DataRecorder.GetSingleton ().IsRecording () && StaticVR_Manager.IsActive ();

            // Platform data needs a valid MotionVR system and an existing, active instance; the
            // null check comes before isActive is read.
            Toggle_RecordPlatformData.interactable = !DataRecorder.GetSingleton ().IsRecording () && MotionVR_Manager.IsCurrentSystemValid () && MotionVR_Manager.instance != null && MotionVR_Manager.instance.isActive;

            // Unavailable channels are forced off, so they cannot keep the start button enabled or
            // be passed to StartRecording.
            if (!StaticVR_Manager.IsActive ())
            {
                Toggle_RecordRawData.isOn = false;
                Toggle_RecordSmoothData.isOn = false;
            }

            if (!MotionVR_Manager.IsCurrentSystemValid () || MotionVR_Manager.instance == null || !MotionVR_Manager.instance.isActive)
            {
                Toggle_RecordPlatformData.isOn = false;
            }

            // At least one channel must be selected to start.
            startRecordingButton.interactable = Toggle_RecordRawData.isOn || Toggle_RecordSmoothData.isOn || Toggle_RecordPlatformData.isOn;
        }

        /// <summary>
        /// Writes straight to GlobalSettings; Update reads the value back into the toggle on the
        /// next frame.
        /// </summary>
        public void ToggleDeveloperOptions (bool value)
        {
            GlobalSettings.Instance.developerOptionsEnabled = value;
        }

        public void ToggleShowGraphics (bool value)
        {
            GlobalSettings.Instance.developerOption_GraphicsEnabled = value;
        }

        public void TogglePortsState (bool value)
        {
            GlobalSettings.Instance.developerOption_PortStatesEnabled = value;
        }

        private void Translations ()
        {
            translation_executionSpeed = Translation ("Execution speed:", "Vitesse d'exécution :");

            translation_additionnalSettings = Translation ("Additionnal options", "Options supplémentaires");
            translation_enableDevOptions = Translation ("Enable developer options", "Activer les options de développement");

            translation_recordingData = Translation ("Recording options", "Options d'enregistrement");

            translation_staticVR = Translation ("StaticVR:", "StaticVR :");
            translation_rawData = Translation ("Raw data", "Données brutes");
            translation_smoothData = Translation ("Smooth data", "Données lissées");

            translation_motionVR = Translation ("MotionVR:", "MotionVR :");
            translation_platformData = Translation ("Raw position (Tilt & height)", "Position brute (Inclinaison & hauteur)");

            translation_saveAs = Translation ("Save data as", "Enregistrer les données sous :");
            translation_placeholder = Translation ("Enter a path", "Entrer un chemin d'accès");
            translation_browse = Translation ("Browse", "Parcourir");

            translation_startRecording = Translation ("Start recording", "Démarrer l'enregistrement");
            translation_stopRecording = Translation ("Stop recording", "Arrêter l'enregistrement");

            translation_displayGraphics = Translation ("[StaticVR] Display graphics", "[StaticVR] Afficher les graphiques");
            translation_displayStates = Translation ("[StaticVR] Display ports state", "[StaticVR] Afficher l'état des ports");
        }

        /// <summary>
        /// French text is returned only when the current language is exactly "French"; any other
        /// value falls back to English.
        /// </summary>
        private string Translation (string en, string fr)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                return fr;
            }

            return en;
        }

        /// <summary>
        /// Sums the stored frame times, averages them and inverts. Example: ten frames of 0.011 s
        /// give (0.001 + 0.11) / 10 = 0.0111 s, about 90 FPS. The 0.001 seed adds 0.0001 s to the
        /// average for ten samples. With an empty list, 0.001 / 0 is infinity and the text reads 0
        /// FPS.
        /// </summary>
        private string GetFPSString ()
        {
            float total = 0.001f;
            foreach (float deltaTime in _deltaTimes)
            {
                total += deltaTime;
            }

            total /= _deltaTimes.Count;

            float fps = 1.0f / total;
            // At 85 FPS or more the text is green, at 75 or more orange, and below that red, using
            // rich-text color tags; an average of 0.0126 s gives about 79, so orange.
            if (fps >= 85)
            {
                return "<color=#22b14c>" + fps.ToString ("F0") + " FPS</color>";
            }
            else if (fps >= 75)
            {
                return "<color=#ff7d27>" + fps.ToString ("F0") + " FPS</color>";
            }
            else
            {
                return "<color=#c00000>" + fps.ToString ("F0") + " FPS</color>";
            }
        }

        public void BrowseAndSetFolder ()
        {
            // Opens a folder picker with no start directory and single selection; if nothing is
            // returned, the field keeps its current path.
            string[] paths = SFB.StandaloneFileBrowser.OpenFolderPanel ("Save data", "", false);
            if (paths != null && paths.Length > 0)
            {
                InputField_Path.text = paths[0];
            }
        }

        public void StartRecording ()
        {
            // The file is <folder>/Record_<productName>_<timestamp>.csv. The timestamp uses a
            // 12-hour clock plus an AM/PM marker, so morning and afternoon names differ. The three
            // flags choose which channels are written.
            DataRecorder.GetSingleton ().StartRecording (InputField_Path.text + "/Record_"
                + Application.productName + "_"
                + DateTime.Now.ToString ("yyyy_MM_dd_hh_mm_ss_tt") + ".csv", Toggle_RecordRawData.isOn, Toggle_RecordSmoothData.isOn, Toggle_RecordPlatformData.isOn);
        }

        public void StopRecording ()
        {
            DataRecorder.GetSingleton ().StopRecording ();
        }
    }
}
