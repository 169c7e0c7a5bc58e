/*
 * Slides a settings panel in and out. Start stores the open position (zero) and the closed
 * position (the panel's own size), makes sure one header toggle is on, and hides the panel and its
 * button when neither StaticVR nor MotionVR is activated. OpenOrClose disables the button and runs
 * a one-second coroutine that lerps the anchored position. The coroutine then re-enables the
 * button and updates _isOpened.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.MotionVR;

namespace LorreNix.PlatformPackage.UI
{
    public class MainPlatformPanel_UIManager : MonoBehaviour
    {
        public bool startHidden = true;
        public RectTransform settingsPanel;
        public Toggle[] headers;
        private Vector2 openedAnchorPosition;
        private Vector2 closedAnchorPosition;
        public Button openOrCloseButton;
        public Button openOrCloseButtonPanel;
        public RectTransform openOrCloseButton_Image;
        private bool _isOpened = false;

        private void Start()
        {
            if(headers.Length > 0)
            {
                // With no header toggled on, the first one is selected so that one section is
                // always chosen.
                if (headers.ToList().Find(x => x.isOn) == null)
                {
                    headers[0].isOn = true;
                }
            }

            openedAnchorPosition = Vector2.zero;
            // When closed, the panel is shifted by its own width and height.
            closedAnchorPosition = settingsPanel.sizeDelta;

            _isOpened = !startHidden;

            settingsPanel.gameObject.SetActive(!startHidden);
            settingsPanel.anchoredPosition = _isOpened ? openedAnchorPosition : closedAnchorPosition;
            // The arrow icon is flipped vertically while the panel is closed.
            openOrCloseButton_Image.localScale = _isOpened ? Vector3.one : new Vector3(1, -1, 1);

            bool motionVRActivated = MotionVR_Manager.instance != null && MotionVR_Manager.instance.activated;
            if(!StaticVR_Manager.instance.activated && !motionVRActivated)
            {
                settingsPanel.gameObject.SetActive(false);
                openOrCloseButton.gameObject.SetActive(false);
            } 
            else 
            {
                // Assumes at least two headers; the second is shown only when MotionVR is
                // activated.
                headers[1].gameObject.SetActive(motionVRActivated);
            }

            StaticVR_Manager.instance.PopUpsActive = StaticVR_Manager.instance.activated; //si staticvr on, alors active et popup, sinon ne pas activer popup
        }

        public void OpenOrClose()
        {
            // The button stays disabled until the coroutine ends, so a second click cannot start
            // the opposite slide mid-move.
            openOrCloseButtonPanel.interactable = false;
            // The icon flips at once to match the target state, before the slide finishes.
            openOrCloseButton_Image.localScale = !_isOpened ? Vector3.one : new Vector3(1, -1, 1);
            if (_isOpened)
                StartCoroutine(Close());
            else
                StartCoroutine(Open());
        }

        public IEnumerator Open()
        {
            settingsPanel.gameObject.SetActive(true);
            float duration = 1;
            float time = 0;

            while (time < duration)
            {
                time += Time.deltaTime;
                // On the last step time/duration can exceed 1; Vector2.Lerp clamps it, and the
                // line after the loop snaps to the exact end.
                settingsPanel.anchoredPosition = Vector2.Lerp(closedAnchorPosition, openedAnchorPosition, time / duration);
                yield return new WaitForEndOfFrame();
            }
            settingsPanel.anchoredPosition = openedAnchorPosition;
            openOrCloseButtonPanel.interactable = true;
            _isOpened = true;
        }

        public IEnumerator Close()
        {
            float duration = 1;
            float time = 0;

            while (time < duration)
            {
                time += Time.deltaTime;
                settingsPanel.anchoredPosition = Vector2.Lerp(openedAnchorPosition, closedAnchorPosition, time / duration);
                yield return new WaitForEndOfFrame();
            }
            settingsPanel.anchoredPosition = closedAnchorPosition;
            openOrCloseButtonPanel.interactable = true;
            _isOpened = false;

            // The panel is deactivated only after the slide-out finishes, so it stays visible
            // while moving.
            settingsPanel.gameObject.SetActive(false);
        }
    }
}
