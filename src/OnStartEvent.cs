/*
 * Invokes onStart once, at the end of the frame in which Start ran, after that frame has been
 * rendered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class OnStartEvent : MonoBehaviour
{
    public UnityEvent onStart;

    private void Start()
    {
        StartCoroutine(InvokeAtEndOfFrame());
    }

    public IEnumerator InvokeAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        onStart.Invoke();
        yield return null;
    }
}
