/*
 * Lets a button open one PNG file through a native dialog and show it in a RawImage. Start wires
 * the click handler, and the first chosen path becomes a file URI that a coroutine loads before it
 * assigns the texture.
 */
using System;
using System.Collections;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
    public RawImage output;     // Drag UI image here.
    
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
        var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", ".png", false);
        // Cancelling the dialog gives no paths, so nothing is loaded.
        if (paths.Length > 0)
        {
            StartCoroutine(OutputRoutine(new Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        yield return loader;
        output.texture = loader.texture;
    }
}
