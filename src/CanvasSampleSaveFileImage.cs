/*
 * Lets a button save a fixed 100 by 100 solid red PNG to a path chosen in a native save dialog.
 * Awake builds and encodes the image once and keeps only the bytes, so every click writes the same
 * data.
 */
using System.IO;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private byte[] _textureBytes;

    private void Awake()
    {
        var width = 100;
        var height = 100;
        var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                tex.SetPixel(x, y, Color.red);
            }
        }

        tex.Apply();
        _textureBytes = tex.EncodeToPNG();
        // Once its PNG bytes are held the texture is no longer needed, so it is destroyed.
        Destroy(tex);
    }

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
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
