/*
 * Mirrors the manager's emergency-stop flag in the UI. Each frame it compares the flag with the
 * last value it applied, and only when the flag flips does it swap which buttons show: restart
 * buttons and the pop-up while stopped, stop buttons otherwise. The button handlers only set or
 * clear the flag on MotionVR_Manager.instance, and the display follows on the next Update. Labels
 * are localized once in Start. Start and Update read MotionVR_Manager.instance directly, so the
 * manager must exist before this component starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.MotionVR;
using I2.Loc;

namespace LorreNix.PlatformPackage.UI
{
    public class EmergencyButtons_UIManager : MonoBehaviour
    {
        /// <summary>
        /// List of Emergency Stop buttons 
        /// </summary>
        public Button[] emergencyStopButtons;

        /// <summary>
        /// List of Restart buttons
        /// </summary>
        public Button[] restartButtons;

        /// <summary>
        /// Pop up aler which which warn the user for an emergency stop
        /// </summary>
        public GameObject emergencyPopUp;

        public Text emergencyPanelHeader;
        public Text[] emergencyStopButtonLabels;
        public Text[] emergencyReleaseButtonLabels;
        public Text emergencyPanelContent;


        string translation_header;

        string translation_popUpContent;

        string translation_buttonEmergencyStop;
        string translation_buttonEmergencyRelease;

        /// <summary>
        /// The flag value the UI was last synced to, so Update changes button and pop-up visibility
        /// only when the flag changes.
        /// </summary>
        bool previousEmergencyValue;

        // Start is called before the first frame update
        void Start()
        {
            Translations();

            //Hide restart button
            foreach (Button restartButton in restartButtons)
            {
                restartButton.gameObject.SetActive(false);
            }

            emergencyPanelHeader.text = translation_header;
            foreach (Text label in emergencyStopButtonLabels)
            {
                label.text = translation_buttonEmergencyStop;
            }
            foreach (Text label in emergencyReleaseButtonLabels)
            {
                label.text = translation_buttonEmergencyRelease;
            }
            emergencyPanelContent.text = translation_popUpContent;

            emergencyPopUp.SetActive(false);

            // Seeded with the opposite of the current flag so the first Update always sees a
            // change and applies the matching layout. For example, a false flag gives true here,
            // and the first Update hides the restart buttons and pop-up and shows the stop
            // buttons.
            previousEmergencyValue = !MotionVR_Manager.instance.isInEmergencyStop;
        }

        // Update is called once per frame
        void Update()
        {
            // Buttons and pop-up stay as they are until the manager's flag differs from the value
            // applied last.
            if (previousEmergencyValue != MotionVR_Manager.instance.isInEmergencyStop)
            {
                foreach (Button restartButton in restartButtons)
                {
                    restartButton.gameObject.SetActive(MotionVR_Manager.instance.isInEmergencyStop);
                }


                foreach (Button emergencyButton in emergencyStopButtons)
                {
                    emergencyButton.gameObject.SetActive(!MotionVR_Manager.instance.isInEmergencyStop);
                }

                emergencyPopUp.SetActive(MotionVR_Manager.instance.isInEmergencyStop);

                previousEmergencyValue = MotionVR_Manager.instance.isInEmergencyStop;
            }
        }

        public void SetEmergencyStop()
        {
            // Only the flag changes here; the buttons and pop-up switch on the next Update.
            MotionVR_Manager.instance.isInEmergencyStop = true;
        }

        public void StopEmergencyStop()
        {
            MotionVR_Manager.instance.isInEmergencyStop = false;
        }

        private void Translations()
        {
            translation_header = Translation("Emergency Stop", "Arrêt d'urgence");
            translation_popUpContent = Translation("You have pressed an emergency stop button.\nThe platform will be stopped until the software is closed.\n\n<b>Warning:</b>\nStopping the software or changing the selected window may trigger the reset of the platform to the default position.", "Vous avez appuyé sur un bouton d'arrêt d'urgence.\nLa plateforme sera arrétée jusqu'à la fermeture du logiciel.\n\n<b>Avertissement :</b>\nL'arrêt du logiciel ou le changement de fenêtre peut déclencher la réinitialisation de la plateforme à la position par défaut.");

            translation_buttonEmergencyStop = Translation("Emergency Stop", "Arrêt d'urgence");
            translation_buttonEmergencyRelease = Translation("Release the platform", "Débloquer la plateforme");
        }
        /// <summary>
        /// Any language other than "French", including an unset one, gets the English text.
        /// </summary>
        private string Translation(string en, string fr)
        {
            return LocalizationManager.CurrentLanguage == "French" ? fr : en;
        }
    }
}
