/*
 * Holds usage advice as rich text with a list of image paths. Its constructors copy both and turn
 * null inputs into an empty string or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class UsingAdviceManager
{
    public string RichTextContent;
    public List<string> ImagePaths;

    public UsingAdviceManager()
    {
        RichTextContent = "";
        ImagePaths = new List<string>();
    }
    
    public UsingAdviceManager(string richTextContent, List<string> imagePaths = null)
    {
        RichTextContent = richTextContent != null ? (string)richTextContent.Clone() : "";
        // The list is rebuilt through Extensions.Clone, so it is never the caller's own instance.
        ImagePaths = imagePaths != null ? imagePaths.Clone() as List<string> : new List<string>();
    }
    
    public UsingAdviceManager(UsingAdviceManager other)
    {
        RichTextContent = other.RichTextContent != null ? (string)other.RichTextContent.Clone() : "";
        ImagePaths = other.ImagePaths != null ? other.ImagePaths.Clone() as List<string> : new List<string>();
    }

    /// <summary>
    /// Appends the path as given, accepting null or duplicate paths.
    /// </summary>
    public void AddImagePath(string imageName)
    {
        ImagePaths.Add(imageName);
    }

    public UsingAdviceManager Clone()
    {
        return new UsingAdviceManager(this);
    }
}
