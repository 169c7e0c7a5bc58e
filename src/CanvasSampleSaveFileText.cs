/*
 * Lets a button write a fixed sample string to a text file chosen in a native save dialog, which
 * offers "sample" with a txt extension as the default name.
 */
using System.IO;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private string _data = "Example text created by StandaloneFileBrowser";

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    private void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
        // An empty or null path means the dialog was cancelled, and then nothing is written.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllText(path, _data);
        }
    }
}
