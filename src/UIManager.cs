/*
 * Runs the in-session settings panel and session controls. Start copies the shared Variables into
 * each widget and resets the success and miss counters. Update keeps the environment objects in
 * step with its toggle, counts session time and quits when a timed session runs out. It also maps
 * the PlayPause button onto the start or pause button and lets the arrow keys step the door speed.
 * The setters write widget values into Variables.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;

public class UIManager : MonoBehaviour
{
    [SerializeField] GameObject _sessionDurationObject;
    [SerializeField] Toggle _timer;
    [SerializeField] Text _timeElapsed;
    [SerializeField] QuitManager quitManager;

    [SerializeField] SliderBlock _gAmplitude;
    [SerializeField] SliderBlock _gSpeed;
    [SerializeField] SliderBlock _gLateralSpeed;
    [SerializeField] SliderBlock _gDoorSize;
    [SerializeField] SliderBlock _gDoorLength;
    [SerializeField] SliderBlock _gDuration;
    [SerializeField] SliderBlock _gHoldingTime;
    [SerializeField] SliderBlock _gRestTime;
    [SerializeField] SliderBlock _gHeightOffset;

    [SerializeField] DropdownBlock _gMode;
    [SerializeField] SliderBlock _gLastDoor;

    [SerializeField] Toggle _environnementToggle;
    [SerializeField] GameObject[] _environnements;

    [SerializeField] Toggle _smoothToggle;
    [SerializeField] Button _buttonStart;
    [SerializeField] Button _buttonPause;

    [SerializeField] GameObject[] _objectsNotInTheSeine;
    [SerializeField] GameObject _staticsCanvas;

    [SerializeField] float _changingSpeedCoefficient = 1;

    /// <summary>
    /// _time adds up the seconds spent unpaused; _changingSpeed builds up toward the next arrow-key
    /// step.
    /// </summary>
    float _time;
    float _changingSpeed;

    /// <summary>
    /// The direction held in the previous frame, used to detect a new press or a reversal.
    /// </summary>
    int lastDir = 0;

    // Use this for initialization
    void Start()
    {
        Variables.gameIsPaused = true;

        float amp = Variables.maxBackAngle;

        // The mode's slider settings are applied before the stored amplitude is written into the
        // slider.
        Utilities.ApplySettings(_gAmplitude, Variables.amplitudeSliderSettings[Variables.mode], false);

        _gAmplitude.SetValue(amp);
        _gSpeed.SetValue(Variables.speedDoors);
        _gDoorSize.SetValue(Variables.doorLength);
        _gDoorLength.SetValue(Variables.doorMaxPosition);
        _gDuration.SetValue(Variables.timer);
        _gHoldingTime.SetValue(Variables.holdingTime);
        _gRestTime.SetValue(Variables.restTime);
        _gHeightOffset.SetValue(Variables.offsetHeight);

        _gMode.SetSelectedIndex((int)Variables.mode);

        _sessionDurationObject.GetComponent<SliderBlock>().SetValue(Variables.timer);
        _gLastDoor.SetValue(Variables.lastDoorAmplitude);

        _environnementToggle.isOn = Variables.hasDecor;
        _smoothToggle.isOn = Variables.isSmooth;

        // The statics canvas is shown only in Feet mode.
        _staticsCanvas.SetActive(Variables.mode == Variables.Mode.Feet);

        Variables.missed = 0;
        Variables.success = 0;
    }

    // Update is called once per frame
    void Update()
    {
        //TIMER
        _timer.isOn = Variables.isTimer;

        //ENVIRONNEMENT
        if (_environnementToggle.isOn && _environnements[0].activeInHierarchy == false)
        {
            // The swap runs only when the toggle and the first environment object disagree, so it
            // happens once per change; the array must hold at least one object.
            foreach (GameObject obj in _environnements)
            {
                obj.SetActive(true);
            }

            foreach (GameObject obj in _objectsNotInTheSeine)
            {
                obj.SetActive(false);
            }
        }

        if (_environnementToggle.isOn == false && _environnements[0].activeInHierarchy)
        {
            foreach (GameObject obj in _environnements)
            {
                obj.SetActive(false);
            }

            foreach (GameObject obj in _objectsNotInTheSeine)
            {
                obj.SetActive(true);
            }
        }

        //TIMER MANAGEMENT
        if (!Variables.gameIsPaused)
        {
            _time += Time.deltaTime;
            // With a timer the label counts down from Variables.timer, otherwise it counts up from
            // zero; e.g. a timer of 300 after 120 s shows 180.
            _timeElapsed.text = ((Variables.isTimer) ? Variables.timer - _time : _time).ToString("F0");

            // Quits once the countdown reaches zero or below.
            if (Variables.isTimer && Variables.timer - _time <= 0)
            {
                quitManager.Quit();
            }
        }

        if (Input.GetButtonDown("PlayPause"))
        {
            // When the pause button is hidden, the press clicks start; otherwise it clicks pause.
            if (!_buttonPause.gameObject.activeInHierarchy)
            {
                _buttonStart.onClick.Invoke();
            }
            else
            {
                _buttonPause.onClick.Invoke();
            }
        }

        int dir = Input.GetKey(KeyCode.UpArrow) ? 1 : Input.GetKey(KeyCode.DownArrow) ? -1 : 0;

        if (dir != 0)
        {
            if (dir != lastDir)
            {
                // A fresh press or a reversal sets the accumulator to 1, so the first 0.01 step
                // happens in the same frame.
                _changingSpeed = 1;
            }

            // A held key then steps once every 1 / _changingSpeedCoefficient seconds: with a
            // coefficient of 2, every 0.5 s.
            _changingSpeed += Time.deltaTime * _changingSpeedCoefficient;

            if (_changingSpeed >= 1)
            {
                _changingSpeed -= 1;

                float newSpeed = Variables.speedDoors + dir * 0.01f;
                // Door speed stays within 0.3 to 0.6; a step past either end is dropped and the
                // accumulator is reset to 0, so the next try waits a full interval.
                if(newSpeed >= 0.3 && newSpeed <= 0.6)
                {
                    Variables.speedDoors = newSpeed;
                    _gSpeed.SetValue(Variables.speedDoors);
                }
                else
                {
                    _changingSpeed = 0;
                }
            }
        }

        lastDir = dir;
    }

    public void SetAmplitude(float f)
    {
        Variables.maxBackAngle = f;

        // Same last door range as the menu: ±f/3 capped at 20, so 45 gives ±15.
        _gLastDoor.SetMaxValue(Mathf.Clamp(f / 3, 0, 20));
        _gLastDoor.SetMinValue(-Mathf.Clamp(f / 3, 0, 20));
    }

    public void SetSpeed(float f)
    {
        Debug.Log("Speed : " + f);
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

    public void SetToggleEnvironnement(bool isOn)
    {
        Variables.hasDecor = isOn;
    }

    public void SetSmooth(bool isOn)
    {
        Variables.isSmooth = isOn;
    }
}
