/*
 * Fades the attached AudioSource in while TOD_Sky.Instance reports night and out by day, between
 * silence and its Start volume, and disables the source at silence.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TOD_AudioAtNight : MonoBehaviour
{
    public float fadeTime = 1.0f;

    private float lerpTime;
    private AudioSource audioComponent;
    /// <summary>
    /// The volume is captured once at Start, and every Update overwrites the source's volume from
    /// it, so later edits to the source volume do not last.
    /// </summary>
    private float audioVolume;

    // Use this for initialization
    protected void Start()
    {
        audioComponent = GetComponent<AudioSource>();
        audioVolume = audioComponent.volume;
        audioComponent.enabled = TOD_Sky.Instance.IsNight;
    }

    // Update is called once per frame
    protected void Update()
    {
        int direction = TOD_Sky.Instance.IsNight ? 1 : -1;
        lerpTime = Mathf.Clamp01(lerpTime + direction * Time.deltaTime / fadeTime);
        audioComponent.volume = Mathf.Lerp(0.0f, audioVolume, lerpTime);
        audioComponent.enabled = (audioComponent.volume > 0.0f);
    }
}
