/*
 * Holds the per-language name and logo, version, identifiers and a changelog as inspector data. On
 * start, it brings the application window forward through two user32 calls. It can also split the
 * version string into exactly three parts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

[ExecuteInEditMode]
public class SoftwareInformations : MonoBehaviour
{
    [System.Serializable]
    public class Log
    {
        public string softwareVersion;
        public string log_FR;
        public string log_EN;
    }

    [SerializeField]
    public string softwareName_FR;
    [SerializeField]
    public string softwareName_EN;

    [SerializeField]
    public Sprite softwareLogo_FR;
    [SerializeField]
    public Sprite softwareLogo_EN;

    [SerializeField]
    public string softwareVersion;
    [SerializeField]
    public string productID;
    [SerializeField]
    public string AppId;

    [SerializeField]
    public string SetupCreationFolderPath;

    public List<Log> changeLog = new List<Log>();

    // PRIVATE
    private Sprite loadedLogoSprite;

    private void Start()
    {
        // Focus ExeFile
        ShowWindow(GetActiveWindow(), 3);
    }

    /// <summary>
    /// These imports resolve only where user32.dll exists, so Start depends on running under
    /// Windows.
    /// </summary>
    [DllImport("user32.dll")]
    static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

    [DllImport("user32.dll")]
    static extern System.IntPtr GetActiveWindow();

    private void Update()
    {
    }

    public string[] SplitToString()
    {
        if (string.IsNullOrEmpty(softwareVersion)) {
            return new string[3];
        }

        var versionParts = softwareVersion.Split('.').ToList();

        while (versionParts.Count < 3)
            versionParts.Add("");

        return versionParts.GetRange(0, 3).ToArray();
    }
}
