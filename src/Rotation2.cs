/*
 * Fills and rotates its Image every frame, also in the editor, from maxBackAngle widened by a
 * positive lastDoorAmplitude.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Rotation2 : MonoBehaviour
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
        float amp = Variables.maxBackAngle + Mathf.Max(Variables.lastDoorAmplitude, 0);

        // The scale is 90 whatever the mode: 30 + 10 = 40 fills about 0.44.
        _image.fillAmount = amp / 90f;
        Quaternion rotation = _image.transform.localRotation;
        rotation.eulerAngles = new Vector3(0, 0, -(1 - _image.fillAmount) * 90);
        _image.transform.localRotation = rotation;
    }
}
