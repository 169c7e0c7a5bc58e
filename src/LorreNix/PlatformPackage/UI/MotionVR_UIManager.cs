/*
 * Drives a motion platform settings panel by keeping its sliders, labels and toggles in step with
 * the amplitude factors and state held by MotionVR_Manager. Start picks English or French strings,
 * finds the sub UI managers, seeds the sliders and then attaches listeners that write slider moves
 * back into the shared factors object. Update refreshes the panel each frame while it is active,
 * places a hover help panel near the mouse, and enables the three preset buttons from the
 * platform's parked, centered and overridden flags. The global slider copies its value to the six
 * axis sliders and to every sub UI manager's global slider. A preset coroutine animates all
 * sliders toward one value while locking them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LorreNix.PlatformPackage.MotionVR;

namespace LorreNix.PlatformPackage.UI
{
    /// <summary>
    /// Reads and writes the shared MotionVR_Manager state directly; it keeps no copy of the factors
    /// of its own.
    /// </summary>
    public class MotionVR_UIManager : MonoBehaviour
    {
        /// <summary>
        /// These defaults only show until Start runs Translations, which replaces every one of them
        /// with the English or French text.
        /// </summary>
        private string translation_global = "Globale";
        private string translation_front = "Avant";
        private string translation_rear = "Arrière";
        private string translation_left = "Gauche";
        private string translation_right = "Droite";
        private string translation_top = "Haut";
        private string translation_bottom = "Bas";

        private string translation_info_settingsTitle = "Settings title informations";
        private string translation_info_previewTitle = "Preview title informations";
        private string translation_info_optionsTitle = "Options title informations";
        private string translation_info_settingsContent = "Settings informations";
        private string translation_info_previewContent = "Preview informations";
        private string translation_info_optionsContent = "Options informations";

        private string translation_buttonPark = "Park position";
        private string translation_buttonCentered = "Centered position";
        private string translation_buttonRegular = "Regular position";
        private string translation_optionManual = "Manually controlled";
        private string translation_optionFlexible = "Flexible mode";
        private string translation_state = "Platform State";
        private string translation_stateDisconnected = "Disconnected";
        private string translation_stateConnected = "Connected";
        private string translation_stateNotStarted = "Not started";
        private string translation_searchButton = "Search...";

        /// <summary>
        /// These three have no default and stay null until Translations assigns them in Start.
        /// </summary>
        private string translation_PopUpInitializationHeader;
        private string translation_PopUpInitializationLabel1;
        private string translation_PopUpInitializationLabel2;

        private Coroutine C_ShowInformationPopup;
        private bool _setByScript = false;
        /// <summary>
        /// Static, so it is shared by all instances; only the first instance to run Start takes the
        /// first-time branch there.
        /// </summary>
        public static bool initialized = false;

        public GameObject mainPanel;
        
        [Header("MotionVR - State")]
        public Text TextPlatformState;
        public Button ButtonPlatformState;
        public Text TextButtonPlatformState;

        [Header("MotionVR - Movement settings")]
        public Text TextTitleMovementSettings;
        public Text TextGlobalLabel;
        /// <summary>
        /// Each axis has one label, one slider, one percent feedback text and one preview text, in
        /// the same front, rear, left, right, top, bottom order.
        /// </summary>
        public Text TextFrontLabel, TextRearLabel, TextLeftLabel, TextRightLabel, TextTopLabel, TextBottomLabel;
        [Space(5f)]
        public Slider SliderGlobal;
        public Slider SliderFront, SliderRear, SliderLeft, SliderRight, SliderTop, SliderBottom;
        [Space(5f)]
        public Text TextGlobalFeedback;
        public Text TextFrontFeedback, TextRearFeedback, TextLeftFeedback, TextRightFeedback, TextTopFeedback, TextBottomFeedback;
        [Space(5f)]
        public Text TextFrontPreview;
        public Text TextRearPreview, TextLeftPreview, TextRightPreview, TextTopPreview, TextBottomPreview;

        [Header("MotionVR - Preview")]
        public Text TextTitlePreview;    
        public Image ImagePlatformState;
        
        [Header("MotionVR - Options")]
        public Text TextTitleOptions;
        /// <summary>
        /// Update reads indexes 0, 1 and 2, so the array needs at least three entries.
        /// </summary>
        public Button[] presetButtons;
        public Toggle ToggleManuallyControlled;
        public Toggle ToggleFlexibleMode;

        public Text TextButtonPark, TextButtonCentered, TextButtonRegular;
        public Text TextToggleManualControl, TextToggleFlexibleMode;
        
        /// <summary>
        /// Filled in Start; each element's SliderGlobal is mirrored from this panel's global slider
        /// and locked during preset transitions.
        /// </summary>
        private MotionVR_SubUIManager[] motionVR_SubUIManagers;

        // Survol d'informations
        [Header("MotionVR - Hover")]
        public UIElementHover settingsInformations;
        public UIElementHover previewInformations;
        public UIElementHover optionsInformations;
        /// <summary>
        /// Shown and positioned at the mouse while any of the three hover areas is hovered, and
        /// hidden otherwise.
        /// </summary>
        public RectTransform informationPanel;
        public Text informationPanelTitle;
        public Text informationPanelContent;

        [Header("MotionVR - PopUps")]
        public GameObject PopUpInitialization;
        public Text Text_PopUpInitializationHeader;
        public Text Text_PopUpInitializationLabel1, Text_PopUpInitializationLabel2;
        
        void Start()
        {
            // The fallback below makes sure the array is never null, so the foreach loops
            // elsewhere can run on an empty array.
            if (motionVR_SubUIManagers == null)
                motionVR_SubUIManagers = FindObjectsOfType<MotionVR_SubUIManager>();

            if (motionVR_SubUIManagers == null) motionVR_SubUIManagers = new MotionVR_SubUIManager[0];
            
            // Must run before the label assignments below, or those would show the field defaults.
            Translations();
           
            // Later instances pull the current factors into the sliders. Listeners are not
            // attached yet, so these slider changes do not write anything back.
            if (!initialized)
            {
                InterfaceToValues();
                initialized = true;
            }
            else
            {
                ValuesToInterface();
            }

            // Runs after the sliders are filled, so that filling them does not fire the write-back
            // listeners.
            AssignListeners();

            TextGlobalLabel.text = translation_global;
            TextFrontLabel.text = translation_front;
            TextRearLabel.text = translation_rear;
            TextLeftLabel.text = translation_left;
            TextRightLabel.text = translation_right;
            TextTopLabel.text = translation_top;
            TextBottomLabel.text = translation_bottom;
            TextTitleMovementSettings.text = translation_info_settingsTitle;
            TextTitlePreview.text = translation_info_previewTitle;
            TextTitleOptions.text = translation_info_optionsTitle;
            TextButtonPark.text = translation_buttonPark;
            TextButtonCentered.text = translation_buttonCentered;
            TextButtonRegular.text = translation_buttonRegular;
            TextToggleManualControl.text = translation_optionManual;
            TextToggleFlexibleMode.text = translation_optionFlexible;
            TextButtonPlatformState.text = translation_searchButton;
            Text_PopUpInitializationHeader.text = translation_PopUpInitializationHeader;
            Text_PopUpInitializationLabel1.text = translation_PopUpInitializationLabel1;
            Text_PopUpInitializationLabel2.text = translation_PopUpInitializationLabel2;
        }
        
        void Update()
        {
            // All per-frame syncing runs only while the panel is visible in the hierarchy; the
            // shutdown popup check below runs in either case.
            if (mainPanel.activeInHierarchy)
            {
                ValuesToInterface();
                RefreshPreviewPanel();

                if (settingsInformations.isHovered || previewInformations.isHovered || optionsInformations.isHovered)
                {
                    // Text and position are set only on the frame the panel appears, so it stays
                    // where it opened for as long as the hover lasts. When several areas are
                    // hovered, settings wins over preview, and preview wins over options.
                    if (!informationPanel.gameObject.activeSelf)
                    {
                        informationPanel.gameObject.SetActive(true);

                        if (settingsInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_info_settingsTitle;
                            informationPanelContent.text = translation_info_settingsContent;
                        }
                        else if (previewInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_info_previewTitle;
                            informationPanelContent.text = translation_info_previewContent;
                        }
                        else if (optionsInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_info_optionsTitle;
                            informationPanelContent.text = translation_info_optionsContent;
                        }

                        // Forces the layout to rebuild now, so the preferred size read below
                        // reflects the new text in this same frame. The children are rebuilt first
                        // and the panel last.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanelContent.GetComponent<RectTransform>());
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanelTitle.GetComponent<RectTransform>());
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanel);

                        float width = LayoutUtility.GetPreferredWidth(informationPanel);
                        float height = LayoutUtility.GetPreferredHeight(informationPanel);

                        // Flips the panel to the other side of the cursor when it would overflow.
                        // Example: screen width 1920, mouse x 1800, panel width 300 gives 2100 >
                        // 1920, so x becomes 1500. The same test on the height moves it down when
                        // it would pass the top.
                        informationPanel.position = Input.mousePosition - new Vector3((Input.mousePosition.x + width) > Screen.width ? width : 0f, (Input.mousePosition.y + height) > Screen.height ? height : 0f, 0f);
                    }
                }
                else
                {
                    if (C_ShowInformationPopup != null) StopCoroutine(C_ShowInformationPopup);
                    C_ShowInformationPopup = null;

                    informationPanel.gameObject.SetActive(false);
                }

                // While running, all three preset buttons are disabled. Otherwise button 0 is off
                // while parked, button 2 is off while centered, and button 1 is on only when
                // parked or centered. Example: parked and not overridden gives false, true, true.
                bool isRunning = (MotionVR_Manager.instance.isOverrided && !MotionVR_Manager.instance.isParked && !MotionVR_Manager.instance.isCentered);
                presetButtons[0].interactable = !isRunning && !MotionVR_Manager.instance.isParked;
                presetButtons[1].interactable = !isRunning && (MotionVR_Manager.instance.isParked || MotionVR_Manager.instance.isCentered);
                presetButtons[2].interactable = !isRunning && !MotionVR_Manager.instance.isCentered;
            }
            // SetActive is called only for a valid, non-Simulator system. In every other case the
            // popup keeps whatever state it last had.
            if (MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetUserSettings().platformType != PlatformType.Simulator)
            {
                // The popup is shown only when the system reports both isPlatformInitialized and
                // isPlatformInitializing.
                PopUpInitialization.SetActive(MotionVR_Manager.GetCurrentSystem().isPlatformInitialized && MotionVR_Manager.GetCurrentSystem().isPlatformInitializing);
            }
        }

        /// <summary>
        /// Pulls the factors into the widgets. Setting a slider's value fires its listener when the
        /// value changes, which writes the value straight back into the factors. A factor outside
        /// the slider's range would come back clamped to that range.
        /// </summary>
        private void ValuesToInterface()
        {
            SliderFront.value = MotionVR_Manager.GetCurrentFactors().Factor_Front;
            SliderRear.value = MotionVR_Manager.GetCurrentFactors().Factor_Rear;
            SliderLeft.value = MotionVR_Manager.GetCurrentFactors().Factor_Left;
            SliderRight.value = MotionVR_Manager.GetCurrentFactors().Factor_Right;
            SliderTop.value = MotionVR_Manager.GetCurrentFactors().Factor_Up;
            SliderBottom.value = MotionVR_Manager.GetCurrentFactors().Factor_Down;

            // The global text shows the global slider itself, not a factor, because no single
            // factor holds it. F0 rounds to a whole number, so 0.754 shows as "75%".
            TextGlobalFeedback.text = (SliderGlobal.value * 100f).ToString("F0") + "%";
            TextFrontFeedback.text = (MotionVR_Manager.GetCurrentFactors().Factor_Front * 100).ToString("F0") + "%";
            TextRearFeedback.text = (MotionVR_Manager.GetCurrentFactors().Factor_Rear * 100).ToString("F0") + "%";
            TextLeftFeedback.text = (MotionVR_Manager.GetCurrentFactors().Factor_Left * 100).ToString("F0") + "%";
            TextRightFeedback.text = (MotionVR_Manager.GetCurrentFactors().Factor_Right * 100).ToString("F0") + "%";
            TextTopFeedback.text = (MotionVR_Manager.GetCurrentFactors().Factor_Up * 100).ToString("F0") + "%";
            TextBottomFeedback.text = (MotionVR_Manager.GetCurrentFactors().Factor_Down * 100).ToString("F0") + "%";

            ToggleManuallyControlled.isOn = MotionVR_Manager.instance.isManuallyControlled;
            ToggleFlexibleMode.isOn = MotionVR_Manager.instance.FlexibleMode.isFlexibleModeEnable;

            bool isStarted = (MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetCurrentSystem().isPlatformStarted);
            bool isConnected = (MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetCurrentSystem().isPlatformConnected);
            
            // Green means started and connected, orange means started but not connected, and dark
            // red means not started; the text and the image always share the same colour.
            TextPlatformState.color = ImagePlatformState.color = (isStarted) ? ((isConnected) ? Color.green : new Color(1.0f,0.7f,0.0f,1.0f)) : new Color(0.8f, 0.0f, 0.0f, 1.0f);
            TextPlatformState.text = translation_state + " " + (isStarted ? ((isConnected) ? translation_stateConnected : translation_stateDisconnected) : translation_stateNotStarted);
            // The search button is offered only while the platform is not started.
            ButtonPlatformState.gameObject.SetActive(!isStarted);
        }

        private void InterfaceToValues()
        {
        }
        
        /// <summary>
        /// Returns without changes when there is no manager instance or no factors. Otherwise it
        /// writes each axis as "label: NN%" using the translated axis names.
        /// </summary>
        private void RefreshPreviewPanel()
        {
            if (MotionVR_Manager.instance == null || MotionVR_Manager.GetCurrentFactors() == null) return;
            
            TextFrontPreview.text = translation_front + ": " + (MotionVR_Manager.GetCurrentFactors().Factor_Front * 100).ToString("F0") + "%";
            TextRearPreview.text = translation_rear + ": " + (MotionVR_Manager.GetCurrentFactors().Factor_Rear * 100).ToString("F0") + "%";
            TextLeftPreview.text = translation_left + ": " + (MotionVR_Manager.GetCurrentFactors().Factor_Left * 100).ToString("F0") + "%";
            TextRightPreview.text = translation_right + ": " + (MotionVR_Manager.GetCurrentFactors().Factor_Right * 100).ToString("F0") + "%";
            TextTopPreview.text = translation_top + ": " + (MotionVR_Manager.GetCurrentFactors().Factor_Up * 100).ToString("F0") + "%";
            TextBottomPreview.text = translation_bottom + ": " + (MotionVR_Manager.GetCurrentFactors().Factor_Down * 100).ToString("F0") + "%";
        }

        /// <summary>
        /// Each field gets the English or French string through Translation; the French language
        /// names the mode "asservi" for the sway referenced option.
        /// </summary>
        private void Translations()
        {

            this.translation_global = this.Translation("Global", "Globale");
            this.translation_front = this.Translation("Front", "Avant");
            this.translation_rear = this.Translation("Rear", "Arrière");
            this.translation_left = this.Translation("Left", "Gauche");
            this.translation_right = this.Translation("Right", "Droite");
            this.translation_top = this.Translation("Up", "Haut");
            this.translation_bottom = this.Translation("Down", "Bas");
            this.translation_info_settingsTitle = this.Translation("Movement settings", "Réglages du mouvement");
            this.translation_info_previewTitle = this.Translation("Movement preview", "Aperçu du mouvement");
            this.translation_info_optionsTitle = this.Translation("Options", "Options");
            this.translation_info_settingsContent = this.Translation("Movement amplitude choice, global or by axis.\nThe presets guarantee a smooth transition.\n\n<i>Example:\n - Decrease left and right amplitudes to work\non an anteroposterior movement.\n - Decrease front and rear amplitudes to work\non a mediolateral movement.</i>", "Choix de l'amplitude de mouvement, globale ou par axes.\nLes préréglages assurent une transtion fluide.\n\n<i>Exemple:\n - Diminuer les amplitudes gauche et droite pour travailler\nen antéro-postérieur.\n - Diminuer les amplitudes avant et arrière pour travailler\nen médio-latéral.</i>");
            this.translation_info_previewContent = this.Translation("Visualization of the tilt, the height and the\namplitude adjustments of the platform.", "Visualisation de l'inclinaison, de la hauteur et\ndes réglages d'amplitude de la plateforme.");
            this.translation_info_optionsContent = this.Translation("Miscellaneous settings", "Réglages divers");
            this.translation_buttonPark = this.Translation("Park position", "Position basse");
            this.translation_buttonCentered = this.Translation("Centered position", "Position de repos");
            this.translation_buttonRegular = this.Translation("Regular position", "Position de fonctionnement");
            this.translation_optionManual = this.Translation("Enable manual control", "Activer le contrôle manuel");
            this.translation_optionFlexible = this.Translation("Enable sway referenced mode (StaticVR)", "Activer le mode asservi (StaticVR)");
            this.translation_state = this.Translation("State:", "Etat :");
            this.translation_stateDisconnected = this.Translation("Searching...", "Recherche...");
            this.translation_stateConnected = this.Translation("Connected", "Connectée");
            this.translation_stateNotStarted = this.Translation("Not started", "Arrêtée");
            this.translation_searchButton = this.Translation("Search", "Recherche");
            this.translation_PopUpInitializationHeader = this.Translation("Platform shutdown", "Arrêt de la plateforme");
            this.translation_PopUpInitializationLabel1 = this.Translation("The platform is currently moving to its park position.", "La plateforme se déplace vers sa position d'arrêt.");
            this.translation_PopUpInitializationLabel2 = this.Translation("<b>Please wait for a full standstill\nbefore getting off the platform.</ b > ", "Veuillez attendre l'arrêt complet\navant de descendre de la plteforme.");
        }

        /// <summary>
        /// Compares against the exact string "French". Any other language, including a null one,
        /// gets the English text.
        /// </summary>
        private string Translation(string en, string fr)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
                return fr;
            else
                return en;
        }
        /// <summary>
        /// Animates every slider from its current value to one shared value. The duration is three
        /// seconds per unit of change in the global slider, with at least one second. Example:
        /// global 0.2 to 1.0 takes 2.4 s, while 0.9 to 1.0 takes 1 s.
        /// </summary>
        IEnumerator _LoadAmplitudePreset(float value)
        {
            float init_global = SliderGlobal.value;
            float init_front = SliderFront.value;
            float init_rear = SliderRear.value;
            float init_left = SliderLeft.value;
            float init_right = SliderRight.value;
            float init_top = SliderTop.value;
            float init_bottom = SliderBottom.value;

            float duration = Mathf.Max(1f, Mathf.Abs(init_global - value) * 3f);
            float timer = 0f;

            // Locks the sliders so user input cannot fight the animation; the sub UI managers'
            // global sliders are locked too.
            SliderGlobal.interactable = false;
            SliderFront.interactable = false;
            SliderRear.interactable = false;
            SliderLeft.interactable = false;
            SliderRight.interactable = false;
            SliderTop.interactable = false;
            SliderBottom.interactable = false;

            if (motionVR_SubUIManagers != null)
            {
                foreach (var subUIManager in motionVR_SubUIManagers) subUIManager.SliderGlobal.interactable = false;
            }

            while (timer < duration)
            {
                timer += Time.deltaTime;
                // The last step can push the factor past 1, but Mathf.Lerp clamps it, so every
                // slider ends exactly on the target value.
                float factor = (timer / duration);

                // Setting the global slider first fires its listener, which sets all six axis
                // sliders to the global value. The lines that follow then overwrite each axis with
                // its own interpolated value.
                SliderGlobal.value = Mathf.Lerp(init_global, value, factor);
                SliderFront.value = Mathf.Lerp(init_front, value, factor);
                SliderRear.value = Mathf.Lerp(init_rear, value, factor);
                SliderLeft.value = Mathf.Lerp(init_left, value, factor);
                SliderRight.value = Mathf.Lerp(init_right, value, factor);
                SliderTop.value = Mathf.Lerp(init_top, value, factor);
                SliderBottom.value = Mathf.Lerp(init_bottom, value, factor);
                // Waits until the end of the frame, so each step advances by that frame's
                // deltaTime.
                yield return new WaitForEndOfFrame();
            }

            SliderGlobal.interactable = true;
            SliderFront.interactable = true;
            SliderRear.interactable = true;
            SliderLeft.interactable = true;
            SliderRight.interactable = true;
            SliderTop.interactable = true;
            SliderBottom.interactable = true;
            if (motionVR_SubUIManagers != null)
            {
                foreach (var subUIManager in motionVR_SubUIManagers) subUIManager.SliderGlobal.interactable = true;
            }

            // Clearing the handle tells LoadAmplitudePreset that no transition is running.
            C_LoadAmplitudePreset = null;
        }

        private Coroutine C_LoadAmplitudePreset;

        #region Callbacks
        private void AssignListeners()
        {
            // Seeds the global slider with the largest axis factor. Example: factors 0.5, 0.8,
            // 0.3, 0.3, 0.6, 0.6 give a global value of 0.8.
            float biggest = Mathf.Max(MotionVR_Manager.GetCurrentFactors().Factor_Front,
                                        MotionVR_Manager.GetCurrentFactors().Factor_Rear,
                                        MotionVR_Manager.GetCurrentFactors().Factor_Left,
                                        MotionVR_Manager.GetCurrentFactors().Factor_Right,
                                        MotionVR_Manager.GetCurrentFactors().Factor_Up,
                                        MotionVR_Manager.GetCurrentFactors().Factor_Down);

            // Set before the global listener is attached, so it does not overwrite the six axis
            // sliders with this value.
            SliderGlobal.value = biggest;

            // Moving the global slider overwrites all six axes with the same value, and through
            // their listeners writes that value into every factor. It also mirrors the value to
            // each sub UI manager's global slider.
            SliderGlobal.onValueChanged.AddListener(delegate (float x) 
            {
                SliderFront.value = x;
                SliderRear.value = x;
                SliderLeft.value = x;
                SliderRight.value = x;
                SliderTop.value = x;
                SliderBottom.value = x;
                if (motionVR_SubUIManagers != null)
                {
                    foreach (var subUIManager in motionVR_SubUIManagers) subUIManager.SliderGlobal.value = x;
                }
            });

            // Each axis slider writes straight into the shared factors object returned by
            // GetCurrentFactors; nothing is buffered or validated here.
            SliderFront.onValueChanged.AddListener(delegate (float x)
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Front = x;
            });
            
            SliderRear.onValueChanged.AddListener(delegate (float x)
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Rear = x;
            });

            SliderLeft.onValueChanged.AddListener(delegate (float x)
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Left = x;
            });

            SliderRight.onValueChanged.AddListener(delegate (float x)
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Right = x;
            });

            SliderTop.onValueChanged.AddListener(delegate (float x)
            {
                _setByScript = true;
                MotionVR_Manager.GetCurrentFactors().Factor_Up = x;
                _setByScript = false;
            });

            SliderBottom.onValueChanged.AddListener(delegate (float x)
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Down = x;
            });
        }
        
        /// <summary>
        /// Stops any transition already running so two coroutines do not drive the sliders at once.
        /// The new one starts from wherever the sliders are now, even in the middle of a
        /// transition.
        /// </summary>
        public void LoadAmplitudePreset(float value)
        {
            if (C_LoadAmplitudePreset != null)
                StopCoroutine(C_LoadAmplitudePreset);

            C_LoadAmplitudePreset = StartCoroutine(_LoadAmplitudePreset(value));
        }
        #endregion

        /// <summary>
        /// The position buttons forward to the manager's static calls; Update then enables or
        /// disables the buttons from the resulting parked and centered flags.
        /// </summary>
        public void SetToParkPosition()
        {
            MotionVR_Manager.SetToParkPosition();
        }

        public void SetToCenteredPosition()
        {
            MotionVR_Manager.SetToCenteredPosition();
        }

        public void SetToRegularPosition()
        {
            MotionVR_Manager.SetToRegularPosition();
        }

        /// <summary>
        /// Update's ValuesToInterface reads this flag back into the toggle each frame, so the
        /// toggle always mirrors the manager.
        /// </summary>
        public void SetControlledByUser(bool value)
        {
            MotionVR_Manager.instance.isManuallyControlled = value;
        }

        /// <summary>
        /// Also read back into its toggle every frame by ValuesToInterface.
        /// </summary>
        public void SetFlexibleMode(bool value)
        {
            MotionVR_Manager.instance.FlexibleMode.isFlexibleModeEnable = value;
        }

        /// <summary>
        /// Once the platform reports started, ValuesToInterface hides the state button.
        /// </summary>
        public void StartPlatform()
        {
            MotionVR_Manager.Activate();
        }
    }
}
