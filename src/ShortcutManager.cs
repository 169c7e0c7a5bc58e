/*
 * Holds a list of shortcut image paths. The constructors rebuild the list through Extensions.Clone
 * or start it empty, so a copy never shares its list with its source.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShortcutManager
{
    public List<string> ImagePaths;

    public ShortcutManager()
    {
        ImagePaths = new List<string>();
    }
    
    public ShortcutManager(string richTextContent, List<string> imagePaths = null)
    {
        ImagePaths = imagePaths != null ? imagePaths.Clone() as List<string> : new List<string>();
    }
    
    public ShortcutManager(ShortcutManager other)
    {
        ImagePaths = other.ImagePaths != null ? other.ImagePaths.Clone() as List<string> : new List<string>();
    }

    /// <summary>
    /// Appends the path as given; null and duplicate paths are accepted.
    /// </summary>
    public void AddImagePath(string imageName)
    {
        ImagePaths.Add(imageName);
    }

    public ShortcutManager Clone()
    {
        return new ShortcutManager(this);
    }
}
