using UnityEngine;
using UnityEngine.UI;

public class ScoreText : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<Text>().text = Variables.getScore.ToString("F0");
    }
}
