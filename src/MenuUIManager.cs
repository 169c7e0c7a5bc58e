/*
 * Connects the pre-session menu widgets to the shared Variables settings. Start puts the menu in
 * paused Head mode. SetMode swaps the amplitude slider settings; in Feet mode it requires a valid
 * patient height before the start button is enabled and locks the environment toggle off, and
 * leaving Feet mode restores the toggle. The other setters copy a widget value straight into
 * Variables.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;

public class MenuUIManager : MonoBehaviour
{
    [SerializeField] GameObject _sessionDurationObject;
    [SerializeField] Toggle _timer;

    [SerializeField] Toggle _environment;

    [SerializeField] SliderBlock _gLastDoor;

    [SerializeField] SliderBlock _gAmplitude;

    [SerializeField] GameObject _patientHeightBlock;

    [SerializeField] InputField _patientHeightField;
    [SerializeField] Transform _patientCamera;

    [SerializeField] Button _startButton;

    /// <summary>
    /// Remembers the environment toggle state from before Feet mode forced it off, so that leaving
    /// Feet mode can restore it.
    /// </summary>
    bool _environmentWasOn;

    // Use this for initialization
    IEnumerator Start()
    {
        // Mode is forced to Head here, so the height block starts hidden and the start button
        // enabled.
        Variables.gameIsPaused = true;
        Variables.mode = Variables.Mode.Head;
        _patientHeightBlock.SetActive(Variables.mode == Variables.Mode.Feet);

        _environmentWasOn = _environment.isOn;
        _startButton.interactable = Variables.mode != Variables.Mode.Feet;

        yield return new WaitForSeconds(1);
    }

    // Update is called once per frame
    void Update()
    {
        _timer.isOn = Variables.isTimer;
        _sessionDurationObject.SetActive(Variables.isTimer);
    }

    public void SetAmplitude(float f)
    {
        Variables.maxBackAngle = f;

        // The last door slider range is ±f/3 capped at 20: an amplitude of 45 gives ±15, and 90
        // gives ±20.
        _gLastDoor.SetMaxValue(Mathf.Clamp(f / 3, 0, 20));
        _gLastDoor.SetMinValue(-Mathf.Clamp(f / 3, 0, 20));
    }

    public void SetSpeed(float f)
    {
        Variables.speedDoors = f;
    }

    public void SetLateralSpeed(float f)
    {

    }

    public void SetDoorSize(float f)
    {
        Variables.doorLength = f;
    }

    public void SetDoorLength(float f)
    {
        Variables.doorMaxPosition = f;
    }

    public void SetLastDoor(float f)
    {
        Variables.lastDoorAmplitude = f;
    }

    public void SetDuration(float f)
    {
        Variables.timer = f;
    }

    public void SetTimerOption(bool isOn)
    {
        Variables.isTimer = isOn;
    }

    public void SetHoldingTime(float f)
    {
        Variables.holdingTime = f;
    }

    public void SetRestTime(float f)
    {
        Variables.restTime = f;
    }

    public void SetHeightOffset(float f)
    {
        Variables.offsetHeight = f;
    }

    public void SetMode(int modeIndex)
    {
        // modeIndex is cast directly, so it must be a valid Variables.Mode value for the settings
        // lookup below.
        Variables.mode = (Variables.Mode)modeIndex;
        Utilities.ApplySettings(_gAmplitude, Variables.amplitudeSliderSettings[Variables.mode], true);
        _patientHeightBlock.SetActive(Variables.mode == Variables.Mode.Feet);

        if (Variables.mode == Variables.Mode.Feet)
        {
            // Rechecks the height already typed so the start button reflects it at once.
            SetPatientHeight(_patientHeightField.text);

            _environmentWasOn = _environment.isOn;
            _environment.isOn = false;

            _environment.GetComponent<UIEnabler>().Interactable = false;
        }
        else
        {
            _startButton.interactable = true;

            _environment.isOn = _environmentWasOn;

            _environment.GetComponent<UIEnabler>().Interactable = true;
        }
    }

    public void SetToggleEnvironnement(bool isOn)
    {
        Variables.hasDecor = isOn;
    }

    public void SetSmooth(bool isOn)
    {
        Variables.isSmooth = isOn;
    }

    public void SetPatientHeight(string value)
    {
        int? result = null;
        // Empty text, non-numeric text or a value under 100 counts as invalid; e.g. "95" fails and
        // "170" is accepted.
        if (value.Length > 0)
        {
            result = int.TryParse(value, out int parsed) ? parsed : (int?)null;
        }

        if (result == null || result < 100)
        {
            _patientHeightField.GetComponent<Image>().color = UIConstants.InputFieldErroneousColor;
            // An invalid height blocks starting only in Feet mode.
            _startButton.interactable = Variables.mode != Variables.Mode.Feet;
        }
        else
        {
            _patientHeightField.GetComponent<Image>().color = UIConstants.InputFieldNormalColor;
            _startButton.interactable = true;

            // Only a valid height reaches Variables.patientHeight; an invalid entry keeps the
            // previous value.
            Variables.patientHeight = int.Parse(value);
        }
    }

    public void Calibrate()
    {
        // Estimates the height from the camera's local y times 100 and a fixed factor, rounded to
        // a whole number and written into the field.
        _patientHeightField.text = Mathf.RoundToInt(_patientCamera.localPosition.y * 100 * 1.0660874f).ToString();
    }
}
