/*
 * Counts down before starting an exercise when the process was launched with --autostart and
 * AutoStartEnabled is set. Start reads the delay from the argument after the flag and shows the
 * wait canvas. Update draws the remaining time and a filling clock, and at zero it clicks
 * startButton. The button's listener sets _startTriggered and hides the canvas, which ends the
 * countdown whether the click came from the timer or from the user.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Deal with patient manager auto start
/// </summary>
public class PatientManager_AutoStart_Exercice : MonoBehaviour
{
    /// <summary>
    /// Enable or disable start auto
    /// </summary>
    public bool AutoStartEnabled;

    /// <summary>
    /// Simulate GPv3 in unity.
    /// </summary>
    public bool simulateGPV3;

    /// <summary>
    /// Reference to the button allowing to exit from pause during an exercice to trigger auto start
    /// </summary>
    public Button startButton;

    /// <summary>
    /// Canvas displayed while waiting for the auto start
    /// </summary>
    [Header("Wait canvas")]
    public GameObject canvas;

    /// <summary>
    /// Text displayed before auto start the exercice
    /// </summary>
    public Text timeBeforeStartText;
    
    /// <summary>
    /// Image filled as the time passed
    /// </summary>
    public Image timerClockwise;

    /// <summary>
    /// Flag : whether auto start argument exist or not
    /// </summary>
    private static bool arg_autostart;

    /// <summary>
    /// Delay before start exercice
    /// </summary>
    private static float arg_autostartTimer;
    
    /// <summary>
    /// Flag : whether start has been triggered or not
    /// </summary>
    
    private bool _startTriggered;
    /// <summary>
    /// Time elapsed since script start
    /// </summary>
    private float _elapsedTime;

    // Start is called before the first frame update
    private void Start()
    {
        canvas.SetActive(false);
        // The check reads the real command line for the exact token, so arguments added through
        // CommandLineArgs are not seen here.
        arg_autostart = Environment.GetCommandLineArgs().ToList().Contains("--autostart");
        if (startButton != null)
        {
            startButton.onClick.AddListener(() =>
            {
                _startTriggered = true;
                canvas.SetActive(false);
            });
        }

        if (!arg_autostart) return;
        if (!AutoStartEnabled) return;

        // The delay is the next token, so "--autostart 5" gives 5 seconds; a missing or
        // non-integer value leaves the static field at its previous value, which is 0 on first
        // load.
        var index = Environment.GetCommandLineArgs().ToList().IndexOf("--autostart");
        if (index >= 0 && index + 1 < Environment.GetCommandLineArgs().Length)
        {
            if (int.TryParse(Environment.GetCommandLineArgs()[index + 1], out var value)) 
                arg_autostartTimer = value;
            Debug.Log($"Autostart timer set to {arg_autostartTimer}");
        }
        // With a delay of 0 the canvas stays hidden, and the first Update clicks the button at
        // once because an elapsed time of 0 already reaches it.
        canvas.SetActive(arg_autostartTimer > 0);
    }

    // Update is called once per frame
    private void Update()
    {
        if (!arg_autostart) return;
        if (!AutoStartEnabled) return;
        if (_startTriggered) return;

        // after this time, event start session automatically
        if (_elapsedTime >= arg_autostartTimer)
        {
            // Invoking the click runs the listener added in Start, which sets _startTriggered, so
            // this fires only once; the rest of this frame still runs.
            Debug.Log("Autostart triggered !");
            startButton.onClick.Invoke();
        }

        // Text display : whole seconds in a large font, tenths of a second in a small font
        var remainTime = Mathf.Max(arg_autostartTimer - _elapsedTime, 0f); // Ensure the remaining time is not negative
        // For example, 4.37 s remaining shows a large "4" followed by a small ",3"; the tenths are
        // truncated, not rounded.
        timeBeforeStartText.text = "<size=200>" + ((int)Mathf.Floor(remainTime)).ToString("F0") + "</size>" +
                                   "<size=50>," + ((int)((remainTime - Mathf.Floor(remainTime)) * 10f)).ToString("D1") + "</size>";
        
        // Timer update
        if (arg_autostartTimer != 0f)
        {
            // The fill is the fraction of the delay already elapsed, so 1.5 s of 3 s gives 0.5; it
            // is skipped for a zero delay to avoid dividing by zero.
            timerClockwise.fillAmount = _elapsedTime / arg_autostartTimer;
        }

        // The timer advances after drawing, so the first frame shows the full delay and an empty
        // clock.
        _elapsedTime += Time.deltaTime;
    }
}
