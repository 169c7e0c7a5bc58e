// The file dialog buttons of scene 3: each panel of the SFB stand-in is answered on standard input.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    /// <summary>
    /// Each test runs in the fresh working directory Host creates. Dialog answers are bare file
    /// names resolved there, the save tests read their files back from it, and the cancel test
    /// expects it to stay empty.
    /// </summary>
    public class FileDialogTests : Host
    {
        // A 2×2 PNG drawn by hand: top row blue, red; bottom row green, white.
        const string DrawnPng = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAYAAABytg0kAAAAFElEQVR42mNgYPj//z+QAKH/IAAAScgJ96SL5BMAAAAASUVORK5CYII=";

        /// <summary>
        /// Runs before every test, after Host has reset the engine. Each test therefore starts with
        /// the dialog scene loaded and two steps already run.
        /// </summary>
        public FileDialogTests()
        {
            RegisterBehindLicence();
            Engine.LoadScene(FileDialogsIndex);
            Engine.Step(2);
        }

        /// <summary>Clicks a button, answers its panel with one line and runs a frame, then frames
        /// until the condition holds (WWW loads on a worker) or a second of real time passed.</summary>
        static void Click(Button button, string answer, Func<bool> until = null)
        {
            // Console.In is replaced only around the click, so the panel reads exactly the one
            // answer line. An empty answer gives an empty line, which the cancel test uses as a
            // cancelled dialog. The finally block restores the reader even if a handler throws.
            TextReader stdin = Console.In;
            Console.SetIn(new StringReader(answer + "\n"));
            try { ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler); }
            finally { Console.SetIn(stdin); }
            Engine.Step();
            // The wait is capped at 200 rounds of one step plus 5 ms. With no condition the loop
            // never runs, and only the single step after the click happens.
            for (int i = 0; i < 200 && until != null && !until(); i++)
            {
                Engine.Step();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void OpenTextShowsTheFileWithItsAccents()
        {
            File.WriteAllText(Path.Combine(Dir, "note.txt"), "Équilibre à café");
            // The output text starts empty, so the wait ends once the loaded text appears.
            Click(OpenFileTextButton, "note.txt", () => FileDialogOutput.text != "");
            Assert.Equal("Équilibre à café", FileDialogOutput.text);
        }

        [Fact]
        public void OpenSeveralTextsJoinsThemInOrder()
        {
            File.WriteAllText(Path.Combine(Dir, "a.txt"), "ab");
            File.WriteAllText(Path.Combine(Dir, "b.txt"), "cd");
            // The names are joined by "|" with b first. The result "cdab" shows the texts are
            // joined in the order answered, not sorted.
            Click(OpenFileTextMultipleButton, "b.txt|a.txt", () => FileDialogOutput.text != "");
            Assert.Equal("cdab", FileDialogOutput.text);
        }

        [Fact]
        public void OpenImageLoadsThePngIntoTheRawImage()
        {
            File.WriteAllBytes(Path.Combine(Dir, "drawn.png"), Convert.FromBase64String(DrawnPng));
            Click(OpenFileImageButton, "drawn.png", () => FileDialogImage.texture != null);
            var texture = Assert.IsType<Texture2D>(FileDialogImage.texture);
            Assert.Equal(2, texture.width);
            Assert.Equal(2, texture.height);
            Assert.Equal(new Color(0, 0, 1, 1), texture.GetPixel(0, 1));   // Unity's rows start at the bottom
            Assert.Equal(new Color(1, 0, 0, 1), texture.GetPixel(1, 1));
            Assert.Equal(new Color(0, 1, 0, 1), texture.GetPixel(0, 0));
        }

        [Fact]
        public void SaveTextWritesTheSampleText()
        {
            // The answer has no extension, yet "notes.txt" is written, so saving adds the
            // extension.
            Click(SaveFileTextButton, "notes");
            Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(Path.Combine(Dir, "notes.txt")));
        }

        [Fact]
        public void SaveImageWritesAHundredPixelRedPng()
        {
            Click(SaveFileImageButton, "red.png");
            byte[] png = File.ReadAllBytes(Path.Combine(Dir, "red.png"));
            // These bytes are the PNG signature. Code page 28591 maps each byte to the char of the
            // same value, so 0x89 compares as it stands.
            Assert.Equal("\x89PNG\r\n\x1a\n", Encoding.GetEncoding(28591).GetString(png, 0, 8));
            Assert.Equal("IHDR", Encoding.ASCII.GetString(png, 12, 4));
            // Width and height are 4-byte big-endian fields at offsets 16 and 20: 8 bytes of
            // signature, 4 of length, 4 of type "IHDR".
            Assert.Equal(100, BigEndian(png, 16));
            Assert.Equal(100, BigEndian(png, 20));
            Assert.Equal(8, png[24]);   // 8 bits a channel
            Assert.Equal(6, png[25]);   // RGBA
            // Every row of the image data: filter byte, then 100 red opaque pixels.
            var data = new MemoryStream();
            // Each chunk is a 4-byte length, a 4-byte type, its data and a 4-byte CRC, so the next
            // chunk starts at at + 12 + length. Every IDAT is appended because the compressed
            // stream may be split across several.
            for (int at = 8; at < png.Length; at += 12 + BigEndian(png, at))
                if (Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT") data.Write(png, at + 8, BigEndian(png, at));
            // DeflateStream reads raw deflate, so the 2-byte zlib header must be skipped. The
            // trailing checksum is never read.
            data.Position = 2;          // past the zlib header
            var pixels = new MemoryStream();
            using (var inflate = new DeflateStream(data, CompressionMode.Decompress)) inflate.CopyTo(pixels);
            byte[] raw = pixels.ToArray();
            // Each row is 1 filter byte plus 100 × 4 RGBA bytes = 401 bytes, and there are 100
            // rows.
            Assert.Equal(100 * 401, raw.Length);
            for (int row = 0; row < 100; row++)
            {
                // Filter 0 means the row is stored unfiltered, so the pixel bytes can be compared
                // directly.
                Assert.Equal(0, raw[row * 401]);
                for (int x = 0; x < 100; x++)
                    Assert.Equal(new byte[] { 255, 0, 0, 255 }, new ArraySegment<byte>(raw, row * 401 + 1 + 4 * x, 4));
            }
        }

        [Fact]
        public void CancelledDialogsLoadAndWriteNothing()
        {
            // A known value lets the test see that a cancelled open leaves the output untouched.
            FileDialogOutput.text = "before";
            Click(OpenFileTextButton, "");
            Click(OpenFileTextMultipleButton, "");
            Click(OpenFileImageButton, "");
            Click(SaveFileTextButton, "");
            Click(SaveFileImageButton, "");
            Assert.Equal("before", FileDialogOutput.text);
            Assert.Null(FileDialogImage.texture);
            Assert.Empty(Directory.GetFiles(Dir));
            // Host logs each entry as "type: message", so this rejects any Exception or Error
            // entry.
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }

        /// <summary>
        /// Example: bytes 00 00 00 64 give 100.
        /// </summary>
        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }
}
