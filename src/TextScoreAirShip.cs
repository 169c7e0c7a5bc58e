/*
 * Shows successes over attempts each frame, e.g. 3 successes and 2 misses display "3 / 5", and
 * exposes the shared score counters as boxed objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextScoreAirShip : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<Text>().text = Variables.success.ToString() + " / " + (Variables.success + Variables.missed).ToString();
    }


    public object GetScoreResult()
    {
        return Variables.getScore;
    }

    public object GetValidatedResult()
    {
        return Variables.success;
    }

    public object GetMissedResult()
    {
        return Variables.missed;
    }
}
