/*
 * Drives a rotating tilt gauge from the shared Variables.angleTracker. Start picks the tick set
 * and labels for the current mode once, so a later mode change does not alter them; Update turns
 * the needle image every frame from the current angle.
 */
using UnityEngine;
using UnityEngine.UI;

public class AngleIndicator : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    [SerializeField]
    private GameObject _trait90;

    [SerializeField]
    private GameObject _trait8;

    [SerializeField]
    private Text _text_StepNeg2;

    [SerializeField]
    private Text _text_StepNeg1;

    [SerializeField]
    private Text _text_StepNeutral;

    [SerializeField]
    private Text _text_StepPos1;

    [SerializeField]
    private Text _text_StepPos2;

    // Use this for initialization
    void Start()
    {
        if (Variables.mode == Variables.Mode.Feet)
        {
            // Feet mode uses a ±8° scale and other modes a ±90° scale; only one of the two tick
            // objects is shown at a time.
            _trait8.SetActive(true);
            _trait90.SetActive(false);

            _text_StepNeg2.text = "-8°";
            _text_StepNeg1.text = "-4°";
            _text_StepNeutral.text = "0°";
            _text_StepPos1.text = "4°";
            _text_StepPos2.text = "8°";
        }
        else
        {
            _trait8.SetActive(false);
            _trait90.SetActive(true);

            _text_StepNeg2.text = "-90°";
            _text_StepNeg1.text = "-45°";
            _text_StepNeutral.text = "0°";
            _text_StepPos1.text = "45°";
            _text_StepPos2.text = "90°";
        }
    }



    // Update is called once per frame
    void Update()
    {
        Quaternion rotation = _image.transform.localRotation;

        if (Variables.mode == Variables.Mode.Feet)
        {
            // The ±8° Feet range is stretched over the same ±90° needle sweep: an angleTracker of
            // 4 gives 4 / 8 = 0.5 and a 45° needle, and anything beyond ±8 pins it at ±90°.
            float clamp = Mathf.Clamp(Variables.angleTracker / 8, -1, 1);
            rotation.eulerAngles = new Vector3(0, 0, clamp * 90);
        }
        else
        {
            // Other modes turn the needle by the raw angle, with no clamp.
            rotation.eulerAngles = new Vector3(0, 0, Variables.angleTracker);
        }

        _image.transform.localRotation = rotation;
    }
}
