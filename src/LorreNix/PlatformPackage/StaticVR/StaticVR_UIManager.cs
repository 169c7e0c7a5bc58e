/*
 * Runs the StaticVR settings and debug panel, taking every value from StaticVR_Manager and its
 * Input. Start picks English or French labels and pushes the manager's state into the sliders and
 * cursors. Each frame, Update shows or hides the disconnection and tare popups and places a hover
 * information panel near the mouse. It also appends raw and smoothed axis samples to rolling
 * graphs of at most 100 points. A coroutine refreshes the weights, the port list and the coloured
 * state label every half second of real time. Button and slider callbacks forward straight to the
 * manager. The static initialized flag makes only the first Start in the process call
 * InterfaceToValues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using LorreNix.PlatformPackage.UI;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_UIManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and keeps its value across scene loads for the
        /// life of the process.
        /// </summary>
        public static bool initialized = false;
        public GameObject mainPanel;

        [Header("StaticVR - State")]
        public Text Text_state;
        public Text Text_searchButton;
        [Header("StaticVR -  Selected Model")]
        public Text Text_selectedModel;
        [Header("StaticVR - Preview raw")]
        public RectTransform Cursor_Left;
        public RectTransform Cursor_Right;
        public RectTransform Cursor_Global;
        public Text Text_RawData;
        public Text Text_LeftWeight;
        public Text Text_RightWeight;
        public Text Text_TotalWeight;
        [Header("StaticVR - Preview smooth & settings")]
        public RectTransform Cursor_Smooth;
        public Text Text_SmoothDataAndSettings;
        public Text Text_translation_Tare;
        public Text Text_translation_Lissage;
        public Text Text_Sensitivity;
        public Slider Slider_Smoothness;
        public Slider Slider_Sensitivity;
        [Header("StaticVR - Graphics")]
        public Text Text_Graphics;
        public Text Text_RaxData2;
        public Text Text_SmoothData;
        public Text Text_FrontLabel;
        public Text Text_RearLabel;
        public Text Text_LeftLabel;
        public Text Text_RightLabel;
        public UILineRenderer lineRendererRaw_AP;
        public UILineRenderer lineRendererRaw_ML;
        public UILineRenderer lineRendererSmooth_AP;
        public UILineRenderer lineRendererSmooth_ML;
        [Header("StaticVR - Ports state")]
        public Text Text_PortsStateTitle;
        public Text Text_PortsState;

        // Translations values
        private string translation_state;
        private string translation_searchButton;
        private string translation_rawData;
        private string translation_totalWeight;
        private string translation_smoothDataAndSettings;
        private string translation_tare;
        private string translation_smoothness;
        private string translation_sensitivity;
        private string translation_graphics;
        private string translation_smoothData;
        private string translation_front;
        private string translation_rear;
        private string translation_left;
        private string translation_right;
        private string translation_portsState;
        private string translation_state_inactive;
        private string translation_state_active;
        private string translation_state_leftPlatformFound;
        private string translation_state_rightPlatformFound;
        private string translation_state_allPlatformsFound;
        private string translation_state_leftPlatformReading;
        private string translation_state_rightPlatformReading;
        private string translation_state_allPlatformsReading;

        public Text TextPlatformState;
        public Button ButtonPlatformState;
        public Image ImagePlatformState;

        public GameObject[] graphicsGameObjects;
        public GameObject[] portStateGameObjects;

        public UIElementHover rawDataInformations;
        public UIElementHover smoothDataInformations;
        public UIElementHover graphicsInformations;
        public UIElementHover statesInformations;

        public RectTransform informationPanel;
        public Text informationPanelTitle;
        public Text informationPanelContent;
        private string translation_info_rawData;
        private string translation_info_smoothData;
        private string translation_info_graphics;
        private string translation_info_states;
        private Coroutine C_ShowInformationPopup;

        [Header("StaticVR - PopUps")]
        public GameObject PopUpDisconnected;
        public Text Text_PopUpDisconnectedHeader;
        public Text Text_PopUpDisconnedtedLabel;
        public GameObject PopUpTare;
        public Text Text_PopUpTareHeader;
        public Text Text_PopUpTareLabel;
        private string translation_PopUpDisconnectedHeader;
        private string translation_PopUpDisconnedtedLabel;
        private string translation_PopUpTareHeader;
        private string translation_PopUpTareLabel;

        /// <summary>
        /// Filled once in Start with every StaticVR_SubUIManager found in the loaded scenes.
        /// </summary>
        private StaticVR_SubUIManager[] staticVR_SubUIManagers;

        [Space]
        public AspectRatioFitter aspectRatioFitter;

        private void Start()
        {
            // The follow-up check guarantees a non-null array, empty when none are found.
            if (staticVR_SubUIManagers == null)
            {
                staticVR_SubUIManagers = FindObjectsOfType<StaticVR_SubUIManager>();
            }

            if (staticVR_SubUIManagers == null)
            {
                staticVR_SubUIManagers = new StaticVR_SubUIManager[0];
            }

            // Must run before the label assignments below, which read the translation_ fields and
            // would otherwise receive null text.
            Translations();
            // Assumes StaticVR_Manager.instance already exists when this Start runs.
            SetSelectedModelText(StaticVR_Manager.instance.CurrentPlatformModel.ToString());

            // The first panel ever started runs InterfaceToValues; later ones copy the manager's
            // values into the controls instead.
            if (!initialized)
            {
                InterfaceToValues();
                initialized = true;
            }
            else
            {
                ValuesToInterface();
            }

            Text_state.text = translation_state;
            Text_searchButton.text = translation_searchButton;
            Text_RawData.text = translation_rawData;
            Text_SmoothDataAndSettings.text = translation_smoothDataAndSettings;
            Text_translation_Tare.text = translation_tare;
            Text_translation_Lissage.text = translation_smoothness;
            Text_Sensitivity.text = translation_sensitivity;
            Text_Graphics.text = translation_graphics;
            Text_RaxData2.text = translation_rawData;
            Text_SmoothData.text = translation_smoothData;
            Text_FrontLabel.text = translation_front;
            Text_RearLabel.text = translation_rear;
            Text_LeftLabel.text = translation_left;
            Text_RightLabel.text = translation_right;
            Text_PortsStateTitle.text = translation_portsState;
            Text_PopUpDisconnectedHeader.text = translation_PopUpDisconnectedHeader;
            Text_PopUpDisconnedtedLabel.text = translation_PopUpDisconnedtedLabel;
            Text_PopUpTareHeader.text = translation_PopUpTareHeader;
            Text_PopUpTareLabel.text = translation_PopUpTareLabel;

            // Started only here, and Start runs once per component, so after the loop ends on
            // deactivation it is not restarted when the panel becomes active again.
            StartCoroutine(RefreshTexts());
        }

        private void Update()
        {
            // Shown whenever popups are enabled and the platforms are not reading, whether or not
            // the main panel is visible.
            PopUpDisconnected?.SetActive(StaticVR_Manager.instance.PopUpsActive && !StaticVR_Manager.IsPlatformsReading());
            // && binds tighter than ||, so the unsmoothed weight triggers the tare popup when it
            // is above 1000 or strictly between 3 and 20; for example 12 shows it, while 2 and 70
            // do not.
            PopUpTare?.SetActive(StaticVR_Manager.instance.PopUpsActive && (
                StaticVR_Manager.Input.GetWeight(false) > 1000f ||
                StaticVR_Manager.Input.GetWeight(false) > 3f && StaticVR_Manager.Input.GetWeight(false) < 20f));

            // Cursors, the hover panel and the graphs are updated only while the main panel is
            // visible in the hierarchy.
            if (mainPanel.activeInHierarchy)
            {
                ValuesToInterface();

                // Any of the four hover zones keeps the information panel open.
                if (rawDataInformations.isHovered || smoothDataInformations.isHovered || graphicsInformations.isHovered || statesInformations.isHovered)
                {
                    // Text and position are set only when the panel first appears, so it does not
                    // follow the mouse; moving straight from one hovered zone to another keeps the
                    // first zone's text until no zone is hovered.
                    if (!informationPanel.gameObject.activeSelf)
                    {
                        // If several zones report hover at once, this order decides: raw data,
                        // smooth data, graphics, then states.
                        if (rawDataInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_rawData;
                            informationPanelContent.text = translation_info_rawData;
                        }
                        else if (smoothDataInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_smoothDataAndSettings;
                            informationPanelContent.text = translation_info_smoothData;
                        }
                        else if (graphicsInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_graphics;
                            informationPanelContent.text = translation_info_graphics;
                        }
                        else if (statesInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_portsState;
                            informationPanelContent.text = translation_info_states;
                        }

                        // Children are rebuilt before the panel so that its preferred size
                        // reflects the new text when it is measured next.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanelContent.GetComponent<RectTransform>());
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanelTitle.GetComponent<RectTransform>());
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanel);
                        float width = LayoutUtility.GetPreferredWidth(informationPanel);
                        float height = LayoutUtility.GetPreferredHeight(informationPanel);
                        // Offsets the panel by its own size when it would overflow the screen;
                        // with a 1920-wide screen, the mouse at x=1800 and a width of 300, 2100
                        // exceeds 1920, so the panel is placed at x=1500.
                        informationPanel.position = Input.mousePosition + new Vector3(Input.mousePosition.x + width > Screen.width ? -width : 0f, Input.mousePosition.y + height > Screen.height ? -height : 0f, 0f);
                        informationPanel.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Leaving every zone hides the panel, so the next hover re-measures and
                    // repositions it.
                    if (C_ShowInformationPopup != null)
                    {
                        StopCoroutine(C_ShowInformationPopup);
                    }
                    C_ShowInformationPopup = null;
                    informationPanel.gameObject.SetActive(false);
                }

                // AP graphs take the axis y and ML graphs the axis x; GetAxis(false) feeds the raw
                // pair and GetAxis(true) the smooth pair.
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(false).y, _rawDataAP, lineRendererRaw_AP);
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(false).x, _rawDataML, lineRendererRaw_ML);
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(true).y, _smoothDataAP, lineRendererSmooth_AP);
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(true).x, _smoothDataML, lineRendererSmooth_ML);
            }
            else
            {
                // Only the drawn points are cleared; the sample lists keep their history, so
                // reopening the panel resumes from the old samples.
                lineRendererRaw_AP.Points = new Vector2[0];
                lineRendererRaw_ML.Points = new Vector2[0];
                lineRendererSmooth_AP.Points = new Vector2[0];
                lineRendererSmooth_ML.Points = new Vector2[0];
            }

            // Runs every frame regardless of panel visibility, mirroring the GlobalSettings
            // toggles onto the listed objects and skipping null entries.
            foreach (var go in graphicsGameObjects)
            {
                if (go != null)
                {
                    go.SetActive(GlobalSettings.Instance.IsGraphicsEnabled());
                }
            }

            foreach (var go in portStateGameObjects)
            {
                if (go != null)
                {
                    go.SetActive(GlobalSettings.Instance.IsPortStatesEnabled());
                }
            }
        }

        /// <summary>
        /// One rolling history per graph, trimmed to FillLineRenderer's maxCount with the oldest
        /// samples removed first.
        /// </summary>
        private List<float> _rawDataAP = new List<float>();
        private List<float> _rawDataML = new List<float>();

        private List<float> _smoothDataAP = new List<float>();
        private List<float> _smoothDataML = new List<float>();

        private void FillLineRenderer(float value, List<float> list, UILineRenderer lineRenderer, int maxCount = 100)
        {
            // While the renderer is hidden, no sample is recorded, so a graph's history covers
            // only the frames in which it was shown.
            if (!lineRenderer.gameObject.activeInHierarchy)
            {
                return;
            }

            list.Add(value);
            // A loop rather than a single removal, so the list is brought back to maxCount however
            // far it has grown past it.
            while (list.Count > maxCount)
            {
                list.RemoveAt(0);
            }

            if (lineRenderer.gameObject.activeSelf)
            {
                lineRenderer.Points = GetOptimisedArray(list, maxCount);
            }
        }

        /// <summary>
        /// Turns the samples into points normalised to 0..1 on both axes for the UILineRenderer.
        /// </summary>
        private Vector2[] GetOptimisedArray(List<float> list, int maxCount = 100)
        {
            List<Vector2> tempList = new List<Vector2>();
            for (int i = 0; i < Mathf.Min(maxCount, list.Count); i++)
            {
                // x spreads the samples evenly from 0 to 1 (with 100 samples, i=99 gives 99/99=1;
                // a single sample divides by Max(1,0)=1 and sits at 0); y maps -1..1 to 0..1, so a
                // value of 0.4 becomes 0.7.
                tempList.Add(new Vector2((float)i / Mathf.Max(1f, Mathf.Min(maxCount, list.Count) - 1f), 0.5f + list[i] / 2));
            }
            return tempList.ToArray();
        }

        public void SetSelectedModelText(string model)
        {
            // Unity's bool conversion skips the update when the Text is unassigned or destroyed;
            // the "Model : " prefix is not localised.
            if (Text_selectedModel)
            {
                Text_selectedModel.text = "Model : " + model;
            }
        }

        /// <summary>
        /// These public entry points only forward to StaticVR_Manager's statics and its Input.
        /// </summary>
        public void Activate()
        {
            StaticVR_Manager.Activate();
        }

        public void Tare()
        {
            StaticVR_Manager.Input.Tare();
        }

        public void SetSmoothness(float value)
        {
            StaticVR_Manager.SetSmoothness(value);
        }

        public void SetSensitivity(float value)
        {
            StaticVR_Manager.SetSensitivity(value);
        }

        /// <summary>
        /// Runs every frame while the panel is visible, so the manager's values continually
        /// overwrite the sliders; Slider.value's setter raises onValueChanged whenever the value
        /// actually changes.
        /// </summary>
        private void ValuesToInterface()
        {
            // Centre-of-pressure positions are read unsmoothed (false) for the left, right and
            // global cursors, and smoothed for Cursor_Smooth; PlaceCursor clamps each one into the
            // unit square.
            PlaceCursor(Cursor_Left, StaticVR_Manager.Input.GetLeftCenterOfPressure(false));
            PlaceCursor(Cursor_Right, StaticVR_Manager.Input.GetRigthCenterOfPressure(false));
            PlaceCursor(Cursor_Global, StaticVR_Manager.Input.GetGlobalCenterOfPressure(false));
            PlaceCursor(Cursor_Smooth, StaticVR_Manager.Input.GetGlobalCenterOfPressure(true));
            if (StaticVR_Manager.instance != null)
            {
                Slider_Smoothness.value = StaticVR_Manager.instance.smoothingTime;
            }

            if (StaticVR_Manager.instance != null)
            {
                Slider_Sensitivity.value = StaticVR_Manager.instance.sensitivity;
            }

            // Aspect ratio of the platforms' size plus gap; for example (0.5, 0.4) + (0.1, 0)
            // gives 0.6 / 0.4 = 1.5.
            Vector2 platformsSize = StaticVR_Manager.GetPlatformsSize() + StaticVR_Manager.GetPlatformsGap();
            aspectRatioFitter.aspectRatio = platformsSize.x / platformsSize.y;
        }

        /// <summary>
        /// Polls every 0.5 s of real time, so it keeps running when Time.timeScale is 0, and it
        /// stops once the object is no longer active in the hierarchy.
        /// </summary>
        private IEnumerator RefreshTexts()
        {
            while (this.gameObject != null && this.gameObject.activeInHierarchy)
            {
                if (StaticVR_Manager.instance != null)
                {
                    // Ports State
                    if (Text_PortsState.gameObject.activeInHierarchy)
                    {
                        // The port list is rebuilt from scratch, one " - key: value" line per
                        // entry, only while its Text is visible.
                        Text_PortsState.text = "";
                        foreach (KeyValuePair<string, string> pair in StaticVR_Manager.instance.portsState)
                        {
                            Text_PortsState.text += " - " + pair.Key + ": " + pair.Value + "\n";
                        }
                    }

                    // Smoothed weights use one decimal place in the current culture's format; a
                    // percentage of 0.423 is shown as "42.3%".
                    Text_LeftWeight.text = StaticVR_Manager.Input.GetLeftWeight(true).ToString("F1") + "\n" + (100f * StaticVR_Manager.Input.GetLeftPercentage(true)).ToString("F1") + "%";
                    Text_RightWeight.text = StaticVR_Manager.Input.GetRightWeight(true).ToString("F1") + "\n" + (100f * StaticVR_Manager.Input.GetRightPercentage(true)).ToString("F1") + "%";
                    Text_TotalWeight.text = translation_totalWeight + "\n" + StaticVR_Manager.Input.GetTotalWeight(true).ToString("F1") + "kg";

                    bool active = StaticVR_Manager.IsActive();
                    bool reading = StaticVR_Manager.IsPlatformsReading();
                    // Chained assignment gives the text and the image the same colour: dark red
                    // when inactive, orange when active but not reading, green when reading.
                    TextPlatformState.color = ImagePlatformState.color = active ? (reading ? Color.green : new Color(1f, 0.7f, 0f, 1f)) : new Color(0.8f, 0f, 0f, 1f);
                    TextPlatformState.text = translation_state + " " + GetStateString(StaticVR_Manager.GetState());
                    // The activation button is visible only while the platforms are inactive.
                    ButtonPlatformState.gameObject.SetActive(!active);
                }

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        private void PlaceCursor(RectTransform cursor, Vector2 position)
        {
            Vector2 newPos = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            // Setting both anchors to the same normalised point pins the cursor at that fraction
            // of its parent, so (1.3, -0.2) ends up at (1, 0).
            cursor.anchorMax = cursor.anchorMin = newPos;
        }

        private string GetStateString(StaticVR_Manager.PlatformState platformState)
        {
            switch (platformState)
            {
                case StaticVR_Manager.PlatformState.Inactive:
                    return translation_state_inactive;
                case StaticVR_Manager.PlatformState.Active:
                    return translation_state_active;
                // Once the left platform is found, the label reports that the search continues on
                // the right, and the reverse for the right platform.
                case StaticVR_Manager.PlatformState.LeftPlatformFound:
                    return translation_state_leftPlatformFound;
                case StaticVR_Manager.PlatformState.RightPlatformFound:
                    return translation_state_rightPlatformFound;
                case StaticVR_Manager.PlatformState.AllPlatformsFound:
                    return translation_state_allPlatformsFound;
                case StaticVR_Manager.PlatformState.LeftPlatformReading:
                    return translation_state_leftPlatformReading;
                case StaticVR_Manager.PlatformState.RightPlatformReading:
                    return translation_state_rightPlatformReading;
                case StaticVR_Manager.PlatformState.AllPlatformsReading:
                    return translation_state_allPlatformsReading;
                // Any value not listed falls back to the inactive text.
                default:
                    return translation_state_inactive;
            }
        }

        private void InterfaceToValues()
        {

        }

        /// <summary>
        /// Each string keeps its English and French forms side by side; the choice is made once
        /// here, so a language change after Start is not reflected in these labels.
        /// </summary>
        private void Translations()
        {
            translation_state = Translation("State:", "Etat :");
            translation_searchButton = Translation("Search", "Recherche");
            translation_rawData = Translation("Raw data", "Données brutes");
            translation_totalWeight = Translation("Total weight:", "Poids total :");
            translation_smoothDataAndSettings = Translation("Smooth data & settings", "Données lissées & réglages");
            translation_tare = Translation("Tare", "Tare");
            translation_smoothness = Translation("Smoothness", "Lissage");
            translation_sensitivity = Translation("Sensitivity", "Sensibilité");
            translation_graphics = Translation("Graphics", "Graphiques");
            translation_smoothData = Translation("Smooth data", "Données lissées");
            translation_front = Translation("Front", "Avant");
            translation_rear = Translation("Rear", "Arrière");
            translation_left = Translation("Left", "Gauche");
            translation_right = Translation("Right", "Droite");
            translation_portsState = Translation("Ports state", "Etat des ports");
            translation_state_inactive = Translation("Inactive", "Non connectées");
            translation_state_active = Translation("Searching...", "Recherche...");
            translation_state_leftPlatformFound = Translation("Searching (right)...", "Recherche (droite)...");
            translation_state_rightPlatformFound = Translation("Searching (left)...", "Recherche (gauche)...");
            translation_state_allPlatformsFound = Translation("Platforms found", "Plateformes trouvées");
            translation_state_leftPlatformReading = Translation("Running (left)", "Connecté (gauche)");
            translation_state_rightPlatformReading = Translation("Running (right)", "Connecté (droite)");
            translation_state_allPlatformsReading = Translation("Running", "Connecté");
            translation_info_rawData = Translation("Raw data sent by the platforms.\n\n<b>Yellow points: </b>CoP for each platform.\n<b>Blue point : </b>Global CoP.", "Données brutes envoyées par les plateformes.\n\n<b>Points jaunes : </b>CdP de chaque pied.\n<b>Point bleu : </b>CdP global.");
            translation_info_smoothData = Translation("Data smoothed from the \"Smoothness\" parameter.\n\n<b>Tare:</b> Zero-out the platforms (must be done without weight on the platforms).\n<b>Smoothness: </b>Strength of the smoothness apply to the data.\n<b>Sensibility: </b>Multiplicator apply on the received data.\n(Decrease to reduce the movement sensibility).", "Données lissées à partir du paramètre \"Lissage\".\n\n<b>Tare : </b>Remise à zéro des plateformes (doit être réalisé à vide).\n<b>Lissage : </b>Force du lissage appliqué sur les données.\n<b>Sensibilité : </b>Multiplicateur appliqué aux données reçues.\n(Diminuer pour réduire la sensibilité de mouvement)");
            translation_info_graphics = Translation("Center of pressure position graph.\n\nHide or show raw and smoothg data.", "Graphiques de position du centre de pression.\n\nCacher ou afficher les données brutes ou lissées.");
            translation_info_states = Translation("Computer ports list\nand state description", "Liste des ports de l'ordinateur\net descriptif de l'état.");
            translation_PopUpDisconnectedHeader = Translation("StaticVR not found", "StaticVR déconnectées");
            translation_PopUpDisconnedtedLabel = Translation("StaticVR force plates are not found.\nPlease check that they are correctly plugged in.", "Les plateformes StaticVR ne sont pas détectées.\nVeuillez vérifier leur branchement.");
            translation_PopUpTareHeader = Translation("StaticVR Tare", "Tare des StaticVR");
            translation_PopUpTareLabel = Translation("Inconsistent weight detected.\nPlease tare the StaticVR <b>without</b> anyone standing on it.", "Incohérence détectée.\nVeuillez tarer les plateformes StaticVR <b>à vide</b>.");
        }

        private string Translation(string en, string fr)
        {
            // Compares I2 Localization's current language name exactly with "French"; every other
            // language gets the English text.
            return I2.Loc.LocalizationManager.CurrentLanguage == "French" ? fr : en;
        }

        private string UnitConversion_kg_or_lbs(float value, bool showUnit = false, string format = "F2")
        {
            // French keeps the value in kilograms; any other language multiplies by 2.20462, so 70
            // becomes "154.32" with the default F2 format, and " lbs" is appended only when
            // showUnit is true.
            return I2.Loc.LocalizationManager.CurrentLanguage == "French" ? value.ToString(format) + (showUnit ? " kg" : "") : (value * 2.20462f).ToString(format) + (showUnit ? " lbs" : "");
        }
    }
}
