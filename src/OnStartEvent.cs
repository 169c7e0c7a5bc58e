using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class OnStartEvent : MonoBehaviour
{
    public UnityEvent onStart;

    private void Start()
    {
        StartCoroutine(cor());
    }

    public IEnumerator cor()
    {
        yield return new WaitForEndOfFrame();
        onStart.Invoke();
        yield return null;
    }
}
