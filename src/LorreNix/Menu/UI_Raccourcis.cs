/*
 * Runs a page carousel for shortcut panels. The children of content are the pages, and only the
 * page at currentIndex is shown. The left arrow is hidden on the first page and the right arrow on
 * the last. Previous and Next only move the index; Update reapplies visibility every frame, so a
 * change appears on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    public class UI_Raccourcis : MonoBehaviour
    {
        public GameObject content;
        public GameObject leftArrow;
        public GameObject rightArrow;

        private List<GameObject> _panels = new List<GameObject>();

        private int currentIndex;

        // Use this for initialization
        void Start()
        {
            // Pages are collected once, so children added to content later are not included.
            if (content != null)
            {
                for (int i = 0; i < content.transform.childCount; i++)
                {
                    _panels.Add(content.transform.GetChild(i).gameObject);
                }
            }

            if (_panels != null)
            {
                leftArrow.SetActive(currentIndex != 0);
                rightArrow.SetActive(currentIndex != _panels.Count - 1);

                foreach (GameObject panel in _panels)
                {
                    panel.SetActive(false);
                }

                // content needs at least one child; otherwise index 0 is out of range here and in
                // Update.
                _panels[currentIndex].SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_panels != null)
            {
                leftArrow.SetActive(currentIndex != 0);
                rightArrow.SetActive(currentIndex != _panels.Count - 1);

                foreach (GameObject panel in _panels)
                {
                    panel.SetActive(false);
                }

                _panels[currentIndex].SetActive(true);
            }
        }

        public void Previous()
        {
            if (_panels != null)
            {
                // Clamping keeps the index at the first page, since Clamp(-1, 0, n-1) gives 0.
                currentIndex = Mathf.Clamp(currentIndex - 1, 0, _panels.Count - 1);
            }
        }

        public void Next()
        {
            if (_panels != null)
            {
                // With three pages, Next on page 2 gives Clamp(3, 0, 2) = 2, so the index stays on
                // the last page.
                currentIndex = Mathf.Clamp(currentIndex + 1, 0, _panels.Count - 1);
            }
        }
    }
}
