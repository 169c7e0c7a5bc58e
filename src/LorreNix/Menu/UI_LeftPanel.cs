/*
 * Runs a tab strip. Its own children are the buttons and the content object's children are the
 * panels, matched by position so that button i opens panel i. Start collects both sets and shows
 * startPanel. Update polls each button's latched click, clears it and switches to that tab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_LeftPanel : MonoBehaviour
    {
        public GameObject content;

        public int startPanel;

        private List<UI_Button> _buttons = new List<UI_Button>();
        private List<GameObject> _panels = new List<GameObject>();

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < this.transform.childCount; i++)
            {
                _buttons.Add(this.transform.GetChild(i).GetComponent<UI_Button>());
            }

            if (content == null)
            {
                // When content is not assigned, the parent's third child (index 2) is used as the
                // panel container.
                content = this.transform.parent.GetChild(2).gameObject;
            }
            
            if (content != null)
            {
                for (int i = 0; i < content.transform.childCount; i++)
                {
                    _panels.Add(content.transform.GetChild(i).gameObject);
                }
            }

            // The chosen tab is applied immediately, so the strip never shows all panels at once.
            PressButton(startPanel); 
        }
        
        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < _buttons.Count; i++)
            {
                if (_buttons[i].GetClick())
                {
                    _buttons[i].ResetClick();
                    PressButton(i);
                }
            }
        }

        /// <summary>
        /// Hides every panel and deactivates every button, then shows the chosen pair. An index at
        /// or beyond the panel count does nothing. The index is checked only against the panel
        /// count, so there must be at least as many buttons as panels.
        /// </summary>
        public void PressButton(int index)
        {
            if (_panels != null && index < _panels.Count)
            {
                foreach (GameObject panel in _panels)
                {
                    panel.SetActive(false);
                }

                foreach (UI_Button button in _buttons)
                {
                    button.setActive(false);
                }

                _panels[index].SetActive(true);
                _buttons[index].setActive(true);
            }
        }


    }
}
