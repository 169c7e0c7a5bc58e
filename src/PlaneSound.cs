using UnityEngine;

public class PlaneSound : MonoBehaviour
{
    [SerializeField]
    private AudioSource _sound;

    [SerializeField]
    private float _minPitch;

    [SerializeField]
    private float _maxPitch = 1f;

    private float _perlin;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        _perlin += 0.001f;

        _sound.pitch = Mathf.Lerp(_minPitch, _maxPitch, Mathf.PerlinNoise(_perlin, _perlin));
    }
}
