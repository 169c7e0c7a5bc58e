/*
 * Every frame, sets the attached Light's intensity from a curve sampled at the sky cycle's hour,
 * and turns the light off whenever the curve gives zero or less.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class TOD_LightAtTime : MonoBehaviour
{
    /// <summary>
    /// The curve is keyed in hours 0 to 24; the default is dark at 0 and 24 and peaks at 1 at hour
    /// 12.
    /// </summary>
    public AnimationCurve Intensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(12, 1), new Keyframe(24, 0));

    private Light lightComponent;

    // Use this for initialization
    protected void Start()
    {
        lightComponent = GetComponent<Light>();
    }

    // Update is called once per frame
    protected void Update()
    {
        lightComponent.intensity = Intensity.Evaluate(TOD_Sky.Instance.Cycle.Hour);
        lightComponent.enabled = (lightComponent.intensity > 0.0f);
    }
}
