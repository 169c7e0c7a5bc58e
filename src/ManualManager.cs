/*
 * Holds manual content as rich text plus a list of image paths. Its constructors copy both and
 * replace null inputs with an empty string or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManualManager
{
    public string RichTextContent;
    public List<string> ImagePaths;

    public ManualManager()
    {
        RichTextContent = "";
        ImagePaths = new List<string>();
    }
    
    public ManualManager(string richTextContent, List<string> imagePaths = null)
    {
        RichTextContent = richTextContent != null ? (string)richTextContent.Clone() : "";
        // The new list comes from Extensions.Clone, so it is never the caller's own list.
        ImagePaths = imagePaths != null ? imagePaths.Clone() as List<string> : new List<string>();
    }
    
    public ManualManager(ManualManager other)
    {
        RichTextContent = other.RichTextContent != null ? (string)other.RichTextContent.Clone() : "";
        ImagePaths = other.ImagePaths != null ? other.ImagePaths.Clone() as List<string> : new List<string>();
    }

    /// <summary>
    /// Appends as given, with no check for null or duplicate paths.
    /// </summary>
    public void AddImagePath(string imageName)
    {
        ImagePaths.Add(imageName);
    }

    public ManualManager Clone()
    {
        return new ManualManager(this);
    }
}
