/*
 * Skips a menu when the process was launched with --gpv3 and SkipMenuEnabled is set. Awake shows
 * the image on this object and hooks every active start button so that a click marks the start as
 * done. Start hides the image again unless the skip applies. Update waits WaitFrameCount frames
 * and then clicks each active button. A manual click before then cancels the automatic one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skip menu gameobject when gpv3 argument exist.
/// </summary>
public class PatientManager_AutoStart_Menu : MonoBehaviour
{
    /// <summary>
    /// Button's references that need to trigger
    /// </summary>
    public Button startButton;

    /// <summary>
    /// Enable or disable skipping the menu
    /// </summary>
    public bool SkipMenuEnabled = true;

    /// <summary>
    /// Frames to wait before skipping the menu, it gives time to set all stuff needed.
    /// </summary>
    public int WaitFrameCount = 3;
    
    /// <summary>
    /// Use this when multiple button needs to trigger at awake
    /// </summary>
    public List<Button> startButtonList = new List<Button>();
    
    /// <summary>
    /// Reference to the image on self, kept visible while the menu is skipped
    /// </summary>
    private Image _autoStartImage;

    /// <summary>
    /// DEBUG : simulate gpv3 arg in unity (include in debug option)
    /// </summary>
    public bool debug_simulateGPv3Args;

    /// <summary>
    /// does script contains "--gpv3"
    /// </summary>
    private static bool arg_gpv3;
    
    /// <summary>
    /// Flag : whether start has been triggered or not
    /// </summary>
    private bool _startTriggered;
    
    /// <summary>
    /// Frames counted before the menu is skipped
    /// </summary>
    private int _frameCount;

    private void Awake()
    {
        // The image is shown from Awake so it covers the menu while a skip may still happen; Start
        // turns it off when no skip applies.
        _autoStartImage = GetComponent<Image>();
        if (_autoStartImage != null)
        {
            _autoStartImage.enabled = true;
        }

        if (startButton)
        {
            startButton.onClick.AddListener(() =>
            {
                _startTriggered = true;
            });
        }
        
        foreach (var button in startButtonList)
        {
            if (button != null)
            {
                // Buttons that are inactive at Awake get no listener, so clicking them later does
                // not set _startTriggered.
                if (!button.gameObject.activeInHierarchy) continue;
                button.onClick.AddListener(() =>
                {
                    _startTriggered = true;
                });
            }
        }
    }

    // Hide auto start image and skip menu
    private void Start()
    {
        // This matches only the exact token on the real command line; arguments added through
        // CommandLineArgs are ignored.
        arg_gpv3 = Environment.GetCommandLineArgs().ToList().Contains("--gpv3");

        if (arg_gpv3 && SkipMenuEnabled)
        {
            Debug.Log("Skip menu required.");
            // Returning early leaves the image visible while Update counts frames toward the
            // automatic click.
            return;
        }

        if (_autoStartImage != null)
        {
            _autoStartImage.enabled = false;
        }
    }

    // Start exercice after WaitFrameCount frames
    private void Update()
    {
        if (_startTriggered) return;
        if (!arg_gpv3) return;
        if (!SkipMenuEnabled) return;

        // _frameCount starts at 0, so with WaitFrameCount 3 the first three Updates count up and
        // the fourth clicks the buttons.
        if (_frameCount >= WaitFrameCount)
        {
            Debug.Log("[GPV3] Menu : AutoStart triggered");
            if (startButton != null)
            {
                if (startButton.gameObject.activeInHierarchy)
                {
                    // Only active buttons are clicked; a click on a list button marks the start as
                    // done, so this block runs again on later frames only while no list button was
                    // clicked and the start button's own listener has not run.
                    startButton.onClick.Invoke();
                }
            }
    
            foreach (var button in startButtonList)
            {
                if (button != null)
                {
                    if (button.gameObject.activeInHierarchy)
                    {
                        button.onClick.Invoke();
                        _startTriggered = true;
                    }
                }
            }
        }
        else
        {
            _frameCount += 1;
        }
    }
}
