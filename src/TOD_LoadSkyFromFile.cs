/*
 * At Start, passes an assigned TextAsset's text to the sky's LoadParameters, using
 * TOD_Sky.Instance when no sky is set.
 */
using UnityEngine;

public class TOD_LoadSkyFromFile : MonoBehaviour
{
    public TOD_Sky sky;
    public TextAsset textAsset;

    // Use this for initialization
    protected void Start()
    {
        if (!sky)
        {
            sky = TOD_Sky.Instance;
        }

        if (textAsset)
        {
            sky.LoadParameters(textAsset.text);
        }
    }
}
