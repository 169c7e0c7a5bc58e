/*
 * Drives the main menu screen. Every frame it rewrites the product name for the current I2
 * language, the version label, the logo, and a device identifier line built from the version
 * string. Menu tabs are kept as three parallel lists (names, buttons, panels) that share one
 * index, so AddNewMenu, AddNewShortcuts and RemoveMenu must always change all three together.
 * Scene loading and quitting are thin wrappers meant to be called from UI events. Because of
 * ExecuteInEditMode, the labels also refresh in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    [System.Serializable]
    [ExecuteInEditMode]
    public class MainMenu : MonoBehaviour
    {
        [System.Serializable]
        public class Log
        {
            public string softwareVersion;
            public string informations;
        }

        [SerializeField]
        public string softwareNameEnglish = "Software Name";
        [SerializeField]
        public string softwareNameFrench = "Nom du Logiciel";
        [SerializeField]
        public UnityEngine.Sprite softwareLogo;
        [SerializeField]
        public string softwareVersion = "X.X.X";
        [SerializeField]
        public List<Log> changeLogs = new List<Log>();

        /// <summary>
        /// Base text of the identifier line. Update appends " - v" and the version, then replaces
        /// any {v1}, {v2} or {v3} in the whole line with the version parts.
        /// </summary>
        [SerializeField]
        public string productUID_static = "XXXXXXXXXXXXXX";
        [SerializeField]
        public string productUID_4 = "X{v1}{v2}{v3}";

        [Header("Links")]
        [SerializeField]
        public Image sprite_logo;

        [SerializeField]
        public Text text_softwareName;
        [SerializeField]
        public Text text_softwareVersion;
        [SerializeField]
        public Text text_productUID;

        [SerializeField]
        public Transform content_button;
        [SerializeField]
        public Transform content_panel;
        [SerializeField]
        public GameObject template_button;
        [SerializeField]
        public GameObject template_panel;
        [SerializeField]
        public GameObject template_panelShotcuts;


        /// <summary>
        /// Index i of menus, menus_buttons and menus_panels always describes the same tab, and
        /// RemoveMenu relies on this pairing.
        /// </summary>
        [SerializeField]
        private List<string> menus;
        [SerializeField]
        private List<GameObject> menus_buttons;
        [SerializeField]
        private List<GameObject> menus_panels;

        // Use this for initialization
        void Start()
        {
            // These guards cover a component whose serialized lists were never created, so the Add
            // calls in AddNewMenu and AddNewShortcuts do not hit null.
            if (menus == null)
            {
                menus = new List<string>();
            }

            if (menus_buttons == null)
            {
                menus_buttons = new List<GameObject>();
            }

            if (menus_panels == null)
            {
                menus_panels = new List<GameObject>();
            }

            // Any language other than exactly "French" falls back to the English name.
            text_softwareName.text = I2.Loc.LocalizationManager.CurrentLanguage == "French" ? softwareNameFrench : softwareNameEnglish;
            text_softwareVersion.text = "Version " + softwareVersion;
            sprite_logo.sprite = softwareLogo;
        }
        void Update()
        {
            text_softwareName.text = I2.Loc.LocalizationManager.CurrentLanguage == "French" ? softwareNameFrench : softwareNameEnglish;
            text_softwareVersion.text = "Version " + softwareVersion;
            sprite_logo.sprite = softwareLogo;

            // With version "2.1.0" and French active, the text becomes "IUD : " followed by
            // productUID_static and " - v2.1.0".
            text_productUID.text = (I2.Loc.LocalizationManager.CurrentLanguage == "French" ? "IUD : " : "UDI : ") + productUID_static + " - v" + softwareVersion;

            // The split pieces fill the placeholders in order, so "2.1.0" gives {v1}=2, {v2}=1 and
            // {v3}=0. A version with fewer parts leaves the later placeholders as they are.
            string[] spVersion = softwareVersion.Split('.');

            if(spVersion.Length > 0)
            {
                text_productUID.text = text_productUID.text.Replace("{v1}", spVersion[0]);
            }

            if (spVersion.Length > 1)
            {
                text_productUID.text = text_productUID.text.Replace("{v2}", spVersion[1]);
            }

            if (spVersion.Length > 2)
            {
                text_productUID.text = text_productUID.text.Replace("{v3}", spVersion[2]);
            }
            
            // Turns the two characters backslash and n, as typed in the inspector, into a real
            // line break.
            text_productUID.text = text_productUID.text.Replace("\\n", "\n");
        }

        public List<string> GetMenus()
        {
            return menus;
        }

        /// <summary>
        /// Clones the button and panel templates under their containers, names them after the menu
        /// and labels the button. The template button's first child must carry a Text component.
        /// </summary>
        public void AddNewMenu(string menu)
        {
            menus.Add(menu);

            GameObject new_button = GameObject.Instantiate(template_button, content_button);
            GameObject new_panel = GameObject.Instantiate(template_panel, content_panel);

            new_button.name = "Button_" + menu;
            new_panel.name = "Panel_" + menu;

            new_button.transform.GetChild(0).GetComponent<Text>().text = menu;

            menus_buttons.Add(new_button);
            menus_panels.Add(new_panel);
        }

        /// <summary>
        /// Works the same way as AddNewMenu, except the panel comes from the shortcuts template.
        /// </summary>
        public void AddNewShortcuts(string menu)
        {
            menus.Add(menu);

            GameObject new_button = GameObject.Instantiate(template_button, content_button);
            GameObject new_panel = GameObject.Instantiate(template_panelShotcuts, content_panel);

            new_button.name = "Button_" + menu;
            new_panel.name = "Panel_" + menu;

            new_button.transform.GetChild(0).GetComponent<Text>().text = menu;

            menus_buttons.Add(new_button);
            menus_panels.Add(new_panel);
        }

        /// <summary>
        /// Finds the tab by name, destroys its button and panel, then drops all three list entries
        /// at that index. A name missing from menus makes IndexOf return -1, which the list indexer
        /// rejects with an exception. DestroyImmediate lets this also work in edit mode.
        /// </summary>
        public void RemoveMenu(string menu)
        {
            int index = menus.IndexOf(menu);

            DestroyImmediate(menus_buttons[index]);
            DestroyImmediate(menus_panels[index]);
            
            menus.RemoveAt(index);
            menus_buttons.RemoveAt(index);
            menus_panels.RemoveAt(index);
        }

        /// <summary>
        /// Single mode unloads every open scene before loading the target.
        /// </summary>
        public void StartButton(string sceneName)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
        }

        public void StartButton(int sceneIndex)
        {
            SceneManager.LoadScene(sceneIndex, LoadSceneMode.Single);
        }

        public void QuitButton()
        {
            Application.Quit();
        }
    }
}
