using UnityEngine;

public class TextScoreBehaviour : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ChangeTextScore(int s)
    {

    }
}
