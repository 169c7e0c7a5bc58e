/*
 * Shows a popup object and highlights an image while the pointer is over this element, then hides
 * the popup and restores the normal color when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Popup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    [Header("Mandatory attributes")]
    [SerializeField] private GameObject _popup;
    [SerializeField] private Image _image;

    [Header("Style fields - Normal")]
    [SerializeField] private Color _imageNormal = new Color(0.6f, 0.6f, 0.6f, 0.5f);

    [Header("Style fields - hover")]
    [SerializeField] private Color _imageHover = new Color(0.6f, 0.6f, 0.6f, 1f);

    /// <summary>
    /// Call when mouse enter
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData) {
        _image.color = _imageHover;
        _popup.SetActive(true);

    }

    /// <summary>
    /// Call when mouse leave
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData) {
        _image.color = _imageNormal;
        _popup.SetActive(false);
    }

    /// <summary>
    /// The popup starts hidden until the first pointer enter.
    /// </summary>
    private void Awake() {
        //Desactivate popup
        _popup.SetActive(false);
    }

    /// <summary>
    /// On validate
    /// </summary>
    private void OnValidate() {
        // In the editor, a change to the normal color shows on the assigned image at once; the
        // check skips an unassigned image.
        if (_image) {
            _image.color = _imageNormal;
        }
    }
}
