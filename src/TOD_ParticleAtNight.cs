/*
 * Fades the attached ParticleSystem's emission rate up while TOD_Sky.Instance reports night and
 * down by day, between zero and the rate captured at Start.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TOD_ParticleAtNight : MonoBehaviour
{
    public float fadeTime = 1.0f;

    private float lerpTime;
    private ParticleSystem particleComponent;
    private float particleEmission;

    // Use this for initialization
    protected void Start()
    {
        particleComponent = GetComponent<ParticleSystem>();
        particleEmission = particleComponent.emissionRate;
        particleComponent.emissionRate = TOD_Sky.Instance.IsNight ? particleEmission : 0.0f;
    }

    // Update is called once per frame
    protected void Update()
    {
        int direction = TOD_Sky.Instance.IsNight ? 1 : -1;
        // Unlike the light and audio faders, the component is never disabled; only its emission
        // falls to zero, so live particles finish their lifetime.
        lerpTime = Mathf.Clamp01(lerpTime + direction * Time.deltaTime / fadeTime);
        particleComponent.emissionRate = Mathf.Lerp(0.0f, particleEmission, lerpTime);
    }
}
