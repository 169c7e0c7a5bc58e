/*
 * Shows a recording panel whenever the DataRecorder singleton reports that it is recording, with a
 * blinking record image. The label text is localized once in Start.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.Recorder;

namespace LorreNix.PlatformPackage.UI
{
    public class InformationPanel_SubUIManager : MonoBehaviour
    {
        public GameObject RecordingPanel;
        public Text Text_Recording;
        public Image Image_Rec;

        void Start()
        {
            Translations();

            Text_Recording.text = translation_recording;
            RecordingPanel.SetActive(false);
        }
        private void Update()
        {
            // Polled every frame, so the panel follows the recorder state without any event
            // wiring.
            RecordingPanel.SetActive(DataRecorder.GetSingleton().IsRecording());
            // Blinks on a 2-second cycle: hidden for the first 0.6 s and shown for 1.4 s. For
            // example, at t = 3.5 s, 3.5 % 2 = 1.5 > 0.6, so it is visible.
            Image_Rec.gameObject.SetActive(Time.time % 2f > 0.6f);
        }

        string translation_recording;
        private void Translations()
        {
            translation_recording = Translation("Recording in progress...", "Enregistrement en cours...");
        }
        private string Translation(string en, string fr)
        {
            return LocalizationManager.CurrentLanguage == "French" ? fr : en;
        }
    }
}
