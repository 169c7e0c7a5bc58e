/*
 * Fills and rotates its Image every frame, also in the editor, from the shared maxBackAngle
 * reduced by a negative lastDoorAmplitude.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MaxAmplitudeArea : MonoBehaviour
{
    private Image _image;

    // Use this for initialization
    void Start()
    {
        _image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        float maxValue = Variables.mode == Variables.Mode.Feet ? 8f : 90f;

        // Only a negative last door amplitude shrinks the area: 45 + (-10) = 35 on the 90 scale
        // fills about 0.39.
        _image.fillAmount = (Variables.maxBackAngle + Mathf.Min(Variables.lastDoorAmplitude, 0)) / maxValue;

        Quaternion rotation = _image.transform.localRotation;
        // The image turns by -(1 - fill) * 90, about -55° for that fill.
        rotation.eulerAngles = new Vector3(0, 0, -(1 - _image.fillAmount) * 90);
        _image.transform.localRotation = rotation;
    }
}
