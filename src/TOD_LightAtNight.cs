/*
 * Fades the attached Light up while TOD_Sky.Instance reports night and down by day, between zero
 * and its Start intensity, and switches the light off once it reaches zero.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class TOD_LightAtNight : MonoBehaviour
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
        lightComponent.enabled = TOD_Sky.Instance.IsNight;
    }

    // Update is called once per frame
    protected void Update()
    {
        // The direction is +1 at night and -1 by day; Clamp01 keeps lerpTime within 0 to 1, so a
        // switch in the middle of a fade reverses from the current point.
        int direction = TOD_Sky.Instance.IsNight ? 1 : -1;
        lerpTime = Mathf.Clamp01(lerpTime + direction * Time.deltaTime / fadeTime);
        lightComponent.intensity = Mathf.Lerp(0.0f, lightIntensity, lerpTime);
        lightComponent.enabled = (lightComponent.intensity > 0.0f);
    }
}
