/*
 * Every frame, sets the attached AudioSource's volume from a curve sampled at the sky cycle's
 * hour, and disables the source whenever the curve gives zero or less.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TOD_AudioAtTime : MonoBehaviour
{
    /// <summary>
    /// The curve's time axis is hours 0 to 24; the default is silent at 0 and 24 and full at 12.
    /// </summary>
    public AnimationCurve Volume = new AnimationCurve(new Keyframe(0, 0), new Keyframe(12, 1), new Keyframe(24, 0));

    private AudioSource audioComponent;

    // Use this for initialization
    protected void Start()
    {
        audioComponent = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    protected void Update()
    {
        audioComponent.volume = Volume.Evaluate(TOD_Sky.Instance.Cycle.Hour);
        audioComponent.enabled = (audioComponent.volume > 0.0f);
    }
}
