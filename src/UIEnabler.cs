/*
 * Switches a set of selectables, fill images and texts between enabled and disabled looks from one
 * Interactable flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEnabler : MonoBehaviour
{
    [SerializeField, Tooltip("Should the elements be interactable?")]
    bool _interactable = true;

    public bool Interactable {
        get {
            return _interactable;
        }

        // Assigning the same value does nothing; only a real change re-applies the colors and the
        // interactable state.
        set {
            if (_interactable != value) {
                _interactable = value;
                InteractableChanged();
            }
        }
    }

    [SerializeField, Tooltip("The Selectables to enable/disable")]
    public List<Selectable> selectables = new List<Selectable>();

    [SerializeField, Tooltip("Image used to do the fill")]
    public List<Image> fillImages = new List<Image>();

    [SerializeField, Tooltip("The normal fill color")]
    public Color fillColor = new Color32(0, 232, 232, 255);

    [SerializeField, Tooltip("The non-interactable fill color")]
    public Color fillColorDisabled = new Color32(156, 156, 156, 255);

    [SerializeField, Tooltip("Texts elements to disable")]
    public List<Text> texts = new List<Text>();

    [SerializeField, Tooltip("The normal text color")]
    public Color textColor = Color.white;

    [SerializeField, Tooltip("The non-interactable text color")]
    public Color textColorDisabled = new Color32(185, 185, 185, 255);

    /// <summary>
    /// Pushes the current flag to every listed element, skipping null entries: selectables get
    /// interactable, images get fillColor or fillColorDisabled, and texts get textColor or
    /// textColorDisabled.
    /// </summary>
    private void InteractableChanged() {

        if (Interactable) {
            foreach (Selectable sel in selectables) {
                if (sel != null) {
                    sel.interactable = true;
                }
            }

            foreach (Image img in fillImages) {
                if (img != null) {
                    img.color = fillColor;
                }
            }

            foreach (Text txt in texts) {
                if (txt != null) {
                    txt.color = textColor;
                }
            }
        } else {
            foreach (Selectable sel in selectables) {
                if (sel != null) {
                    sel.interactable = false;
                }
            }

            foreach (Image img in fillImages) {
                if (img != null) {
                    img.color = fillColorDisabled;
                }
            }

            foreach (Text txt in texts) {
                if (txt != null) {
                    txt.color = textColorDisabled;
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the look whenever inspector values change in the editor; in a build, nothing here
    /// applies the serialized starting state, and only a change made through Interactable does.
    /// </summary>
    private void OnValidate() {
        InteractableChanged();
    }
}
