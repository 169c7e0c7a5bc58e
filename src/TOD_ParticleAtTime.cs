/*
 * Every frame, sets the attached ParticleSystem's emission rate from a curve sampled at the sky
 * cycle's hour; the system itself is never disabled.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TOD_ParticleAtTime : MonoBehaviour
{
    /// <summary>
    /// The time axis is hours 0 to 24; the default emits nothing at 0 and 24 and peaks at 1 at hour
    /// 12.
    /// </summary>
    public AnimationCurve Emission = new AnimationCurve(new Keyframe(0, 0), new Keyframe(12, 1), new Keyframe(24, 0));

    private ParticleSystem particleComponent;

    // Use this for initialization
    protected void Start()
    {
        particleComponent = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    protected void Update()
    {
        particleComponent.emissionRate = Emission.Evaluate(TOD_Sky.Instance.Cycle.Hour);
    }
}
