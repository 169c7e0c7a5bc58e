/*
 * Fades the attached ParticleSystem's emission rate up while TOD_Sky.Instance reports day and down
 * otherwise, between zero and the rate it had at Start.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TOD_ParticleAtDay : MonoBehaviour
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
        // The full rate set here by day is replaced on the first Update, which restarts the ramp
        // from lerpTime 0 and rises over fadeTime seconds.
        particleComponent.emissionRate = TOD_Sky.Instance.IsDay ? particleEmission : 0.0f;
    }

    // Update is called once per frame
    protected void Update()
    {
        int direction = TOD_Sky.Instance.IsDay ? 1 : -1;
        lerpTime = Mathf.Clamp01(lerpTime + direction * Time.deltaTime / fadeTime);
        particleComponent.emissionRate = Mathf.Lerp(0.0f, particleEmission, lerpTime);
    }
}
