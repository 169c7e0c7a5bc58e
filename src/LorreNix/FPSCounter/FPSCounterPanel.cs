/*
 * Shows a smoothed frame rate in a UI Text, coloured from red through orange to green against a 90
 * FPS target, and lets a key toggle the panel's children. Update starts the refresh coroutine once
 * and polls the key each frame, while the coroutine rewrites the text every half second, so the
 * value keeps updating even while the children are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
 
using UnityEngine;
 
namespace LorreNix.FPSCounter
{
    public class FPSCounterPanel : MonoBehaviour
    {
        public KeyCode showHidePanel = KeyCode.F;

        public Text TextValue;

        private bool _currentState = false;

        Coroutine C_UpdateValue;

        // Use this for initialization
        void Start ()
        {
            // _currentState starts false, so every child begins hidden until the key is first
            // pressed.
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(_currentState);
            }
        }
     
        // Update is called once per frame
        void Update ()
        {
            if (C_UpdateValue == null)
            {
                // The coroutine handle is kept so the null check above starts only one refresh
                // loop.
                C_UpdateValue = StartCoroutine(_UpdateValue());
            }

            if (Input.GetKeyDown(showHidePanel))
            {
                _currentState = !_currentState;

                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(_currentState);
                }
            }
        }

        private IEnumerator _UpdateValue()
        {
            float fps = 0.0f;
            const float TargetFPS = 90;
            
            while (true)
            {
                fps = 1.0f / Time.smoothDeltaTime;
                // Below 45 FPS the colour runs red to orange, and from 45 up it runs orange to
                // green; at 67.5 FPS t = 2*(0.75-0.5) = 0.5, halfway to green, and since Lerp
                // clamps t, 90 or more is plain green.
                Color fpsColor = fps >= 0.5f * TargetFPS ? 
                    Color.Lerp(new Color(1, 0.5f, 0), Color.green, 2*(fps/TargetFPS - 0.5f)) : 
                    Color.Lerp(Color.red, new Color(1, 0.5f, 0), 2*(fps/TargetFPS));

                TextValue.text = "<color=#" + ColorUtility.ToHtmlStringRGB(fpsColor) + ">" + fps.ToString("F0") + "</color>";

                // A realtime wait keeps the refresh interval independent of Time.timeScale.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }

}
