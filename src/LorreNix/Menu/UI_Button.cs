/*
 * Colours a button image from three states and records clicks for another script to poll. Each
 * frame the base colour is applied, then hover overrides it, and active overrides both. A click
 * stays latched from SetClick until ResetClick, which UI_LeftPanel uses to turn presses into tab
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_Button : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Color color;
        public Color colorHover;
        public Color colorActive;

        private Image _buttonImage;
        private bool _isHover = false;
        private bool _isActive = false;
        private bool _isClicked = false;

        // Use this for initialization
        void Start()
        {
            // An Image must sit on the same object, and Start must run before Update reads
            // _buttonImage.
            _buttonImage = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            _buttonImage.color = color;

            if (_isHover)
            {
                _buttonImage.color = colorHover;
            }

            if (_isActive)
            {
                _buttonImage.color = colorActive;
            }
        }

        public void setActive(bool active)
        {
            _isActive = active;
        }

        #region Overrides

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHover = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHover = false;
        }

        #endregion Overrides

        /// <summary>
        /// Nothing here clears the flag. The poller must call ResetClick, or the same click is seen
        /// every frame.
        /// </summary>
        public void SetClick()
        {
            _isClicked = true;
        }

        public bool GetClick()
        {
            return _isClicked;
        }

        public void ResetClick()
        {
            _isClicked = false;
        }
    }
}
