/*
 * Drives a UI element's scale from a real-time stopwatch. Over the first 3 seconds the element
 * grows from nothing to full size along a sigmoid, then it pulses gently just below full size for
 * as long as it runs. Start and every Update compute the same scale, so the element already has
 * the right size on its first frame.
 */
using System.Diagnostics;
using UnityEngine;


public class LogoIdleAnimation : MonoBehaviour
{
    private Stopwatch _stopwatch;
    private RectTransform _rectTransform;

    // Start is called before the first frame update
    // Need reference to self transform and add a stopwatch
    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        // Stopwatch measures wall-clock time, so the animation ignores Time.timeScale and keeps
        // running while the game is paused.
        _stopwatch = Stopwatch.StartNew();
        Animation();
    }

    // Update is called once per frame
    private void Update()
    {
        Animation();
    }

    // The animation is based on an input x and plot an output y
    // The time is used as the input.
    // The following plot illustrate the formula below
    // https://www.desmos.com/calculator/xb0a3crvvg
    private void Animation()
    {
        if (_rectTransform)
            _rectTransform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, ScaleFromTime());
    }

    // Sigmoid function: produce s-shaped curbe over time range 0 to 1
    // (first 3 second will be ease in / ease out)
    private float Ease(float x)
    {
        // The sigmoid is centred on 0.5 with steepness 15: x 0 gives about 0.0006, x 0.5 gives
        // 0.5, and x 1 gives about 0.9994.
        return 1 / (1 + Mathf.Exp((-x + 0.5f) * 15));
    }
    
    /// <summary>
    /// For the first 3 s this returns Ease(t/3). After that it returns 0.975 + 0.025·cos(t − 3),
    /// which starts at 1.0 and swings between 0.95 and 1.0 with a period of about 6.3 s.
    /// </summary>
    private float ScaleFromTime()
    {
        // Stopwatch returns time in seconds
        var x = (float) _stopwatch.Elapsed.TotalSeconds;

        // The Ease function only applies to first 3 seconds
        if (_stopwatch.Elapsed.TotalSeconds < 3) return (Ease(x / 3));

        // After Ease function ends, the size of the Logo will oscillate 
        // Result will be between 97.5% to 100% in size over 1 seconds
        // https://www.desmos.com/calculator/peqzwsllo6
        return Mathf.Cos(x - 3) * 0.025f + 0.975f;
    }
}
