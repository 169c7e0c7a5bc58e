/*
 * Fades the attached Light's intensity up while TOD_Sky.Instance reports day and down otherwise,
 * between zero and its Start intensity, and turns the light off at zero.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class TOD_LightAtDay : MonoBehaviour
{
    public float fadeTime = 1.0f;

    private float lerpTime;
    private Light lightComponent;
    private float lightIntensity;

    // Use this for initialization
    protected void Start()
    {
        lightComponent = GetComponent<Light>();
        lightIntensity = lightComponent.intensity;
        lightComponent.enabled = TOD_Sky.Instance.IsDay;
    }

    // Update is called once per frame
    protected void Update()
    {
        int direction = TOD_Sky.Instance.IsDay ? 1 : -1;
        // lerpTime starts at 0, so even when Start finds day the light rises from dark over
        // fadeTime seconds instead of appearing at full strength.
        lerpTime = Mathf.Clamp01(lerpTime + direction * Time.deltaTime / fadeTime);
        lightComponent.intensity = Mathf.Lerp(0.0f, lightIntensity, lerpTime);
        lightComponent.enabled = (lightComponent.intensity > 0.0f);
    }
}
