/*
 * Lets a button open one text file through a native dialog and show its contents in a Text field.
 * Start wires the click handler, and the first chosen path becomes a file URI that a coroutine
 * reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;
    
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    private void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", "txt", false);
        if (paths.Length > 0)
        {
            StartCoroutine(OutputRoutine(new Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        // The coroutine resumes only after the load has finished, so the text is complete when
        // assigned.
        var loader = new WWW(url);
        yield return loader;
        output.text = loader.text;
    }
}
