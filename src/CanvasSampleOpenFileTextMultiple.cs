/*
 * Lets a button pick several files of any type in a native dialog and show their combined text.
 * Each path becomes a file URI. One coroutine loads them one after another in the order the dialog
 * returned, and it writes the Text field only once, after all of them have loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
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
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
        if (paths.Length > 0)
        {
            var urlList = new List<string>(paths.Length);
            foreach (var path in paths)
            {
                urlList.Add(new Uri(path).AbsoluteUri);
            }

            StartCoroutine(OutputRoutine(urlList.ToArray()));
        }
    }

    private IEnumerator OutputRoutine(string[] urlArr)
    {
        string outputText = "";
        for (int i = 0; i < urlArr.Length; i++)
        {
            var loader = new WWW(urlArr[i]);
            yield return loader;
            // Contents are joined with no separator, so two files reading "ab" and "cd" give
            // "abcd".
            outputText += loader.text;
        }

        output.text = outputText;
    }
}
