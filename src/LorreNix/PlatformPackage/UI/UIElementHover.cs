/*
 * Keeps the public isHovered flag true while the pointer is over this UI element, setting it on
 * pointer-enter events and clearing it on pointer-exit events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage.UI
{
    public class UIElementHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool isHovered;

        public void OnPointerEnter(PointerEventData eventData)
        {
            isHovered = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isHovered = false;
        }
    }
}
