// Scene 3: the Standalone File Browser sample canvas. Five buttons open a text, several texts and
// an image, and save a text and an image; each CanvasSample* wires its own button in Start. The
// opened texts go to the Output text, the opened image to the Image raw image.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public static Text FileDialogOutput;
        public static RawImage FileDialogImage;
        public static Button OpenFileTextButton, OpenFileTextMultipleButton, OpenFileImageButton, SaveFileTextButton, SaveFileImageButton;

        static partial void FileDialogObjects()
        {
            Transform canvas = Add<Canvas>("Canvas").transform;
            FileDialogOutput = Label("Output", canvas);
            FileDialogImage = Add<RawImage>("Image", canvas);

            OpenFileTextButton = Button("Open File", canvas, "Open File");
            OpenFileTextButton.gameObject.AddComponent<CanvasSampleOpenFileText>().output = FileDialogOutput;
            OpenFileTextMultipleButton = Button("Open File Multiple", canvas, "Open File Multiple");
            OpenFileTextMultipleButton.gameObject.AddComponent<CanvasSampleOpenFileTextMultiple>().output = FileDialogOutput;
            OpenFileImageButton = Button("Open Image", canvas, "Open Image");
            OpenFileImageButton.gameObject.AddComponent<CanvasSampleOpenFileImage>().output = FileDialogImage;
            SaveFileTextButton = Button("Save File", canvas, "Save File");
            SaveFileTextButton.gameObject.AddComponent<CanvasSampleSaveFileText>().output = FileDialogOutput;
            SaveFileImageButton = Button("Save Image", canvas, "Save Image");
            SaveFileImageButton.gameObject.AddComponent<CanvasSampleSaveFileImage>().output = FileDialogOutput;
        }
    }
}
