// Stand-in for Standalone File Browser (namespace SFB), the package that opens the system's native
// file and folder dialogs. It holds only the members the project calls (StandaloneFileBrowser's
// OpenFilePanel, OpenFolderPanel and SaveFilePanel, with their ExtensionFilter overloads).
//
// The console is the dialog:
// - Each panel prints one line to standard output:
//     [SFB] <kind> "<title>" folder: <folder> [name: <default name>] [filter: <extensions>]
//   then reads ONE line from standard input (Console.In, so a test can answer with Console.SetIn).
// - The line is the chosen path. With multiselect, several paths are separated by '|'
//   ("a.txt|b.txt"); without it only the first is kept. Spaces around each path and surrounding
//   double quotes are dropped. A relative path is taken in the panel's folder (the folder given,
//   or the working directory when it is empty), and every path returned is absolute.
// - An empty line or the end of input is a cancel: the open panels return an empty array and the
//   save panel an empty string, as the real package does when its dialog is cancelled.
// - The save panel adds the filter's first extension to a name typed without one, as native save
//   dialogs do. Nothing checks that opened files exist: the caller does what it would do with a
//   path the user picked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return OpenFilePanel(title, directory, FiltersOf(extension), multiselect);
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string folder = FolderOf(directory);
            string line = Ask("Open file" + (multiselect ? "s" : ""), title, folder, null, extensions);
            return PathsOf(line, folder, multiselect);
        }

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            string folder = FolderOf(directory);
            string line = Ask("Open folder" + (multiselect ? "s" : ""), title, folder, null, null);
            return PathsOf(line, folder, multiselect);
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return SaveFilePanel(title, directory, defaultName, FiltersOf(extension));
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            string folder = FolderOf(directory);
            string line = Ask("Save file", title, folder, defaultName ?? "", extensions);
            string[] paths = PathsOf(line, folder, false);
            if (paths.Length == 0)
            {
                return "";
            }
            string path = paths[0];
            string firstExtension = FirstExtension(extensions);
            if (firstExtension != null && Path.GetExtension(path) == "")
            {
                path += "." + firstExtension;
            }
            return path;
        }

        /// <summary>One filter of one extension, as the string overloads build it; none for "".</summary>
        private static ExtensionFilter[] FiltersOf(string extension)
        {
            return string.IsNullOrEmpty(extension) ? null : new[] { new ExtensionFilter("", extension) };
        }

        private static string FolderOf(string directory)
        {
            return string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : directory;
        }

        private static string Ask(string kind, string title, string folder, string defaultName, ExtensionFilter[] filters)
        {
            string prompt = "[SFB] " + kind + " \"" + title + "\" folder: " + folder;
            if (defaultName != null)
            {
                prompt += " name: " + defaultName;
            }
            string filterText = FilterText(filters);
            if (filterText != "")
            {
                prompt += " filter: " + filterText;
            }
            Console.Out.WriteLine(prompt);
            Console.Out.Flush();
            return Console.In.ReadLine();
        }

        private static string FilterText(ExtensionFilter[] filters)
        {
            if (filters == null)
            {
                return "";
            }
            return string.Join("; ", filters.Select(f =>
            {
                string extensions = string.Join(",", (f.Extensions ?? new string[0]).Select(Bare));
                return string.IsNullOrEmpty(f.Name) ? extensions : f.Name + " (" + extensions + ")";
            }));
        }

        /// <summary>An extension without its leading "*." or ".": ".png" and "*.png" give "png".</summary>
        private static string Bare(string extension)
        {
            return (extension ?? "").TrimStart('*').TrimStart('.');
        }

        private static string FirstExtension(ExtensionFilter[] filters)
        {
            if (filters == null)
            {
                return null;
            }
            foreach (ExtensionFilter filter in filters)
            {
                foreach (string extension in filter.Extensions ?? new string[0])
                {
                    string bare = Bare(extension);
                    if (bare != "" && bare != "*")
                    {
                        return bare;
                    }
                }
            }
            return null;
        }

        private static string[] PathsOf(string line, string folder, bool multiselect)
        {
            var paths = new List<string>();
            if (line == null)
            {
                return paths.ToArray();
            }
            foreach (string part in line.Split('|'))
            {
                string path = part.Trim();
                if (path.Length >= 2 && path[0] == '"' && path[path.Length - 1] == '"')
                {
                    path = path.Substring(1, path.Length - 2).Trim();
                }
                if (path == "")
                {
                    continue;
                }
                paths.Add(Path.GetFullPath(Path.Combine(folder, path)));
                if (!multiselect)
                {
                    break;
                }
            }
            return paths.ToArray();
        }
    }
}
