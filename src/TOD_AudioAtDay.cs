/*
 * Fades the attached AudioSource in while TOD_Sky.Instance reports day and out otherwise, moving
 * between silence and the volume it had at Start, and disables the source once it is silent.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TOD_AudioAtDay : MonoBehaviour
{
    public float fadeTime = 1.0f;

    private float lerpTime;
    private AudioSource audioComponent;
    private float audioVolume;

    // Use this for initialization
    protected void Start()
    {
        audioComponent = GetComponent<AudioSource>();
        audioVolume = audioComponent.volume;
        audioComponent.enabled = TOD_Sky.Instance.IsDay;
    }

    // Update is called once per frame
    protected void Update()
    {
        int direction = TOD_Sky.Instance.IsDay ? 1 : -1;
        // Each frame moves lerpTime by deltaTime/fadeTime toward 1 by day or 0 by night; with
        // fadeTime 2 and 0.02 s frames, a full fade takes 100 frames.
        lerpTime = Mathf.Clamp01(lerpTime + direction * Time.deltaTime / fadeTime);
        audioComponent.volume = Mathf.Lerp(0.0f, audioVolume, lerpTime);
        audioComponent.enabled = (audioComponent.volume > 0.0f);
    }
}
