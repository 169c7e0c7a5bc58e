/*
 * Locates an installed program and its data folder on Windows. FindByDisplayName scans the
 * all-users Start Menu programs folder for files whose name contains the given text and resolves
 * them as Windows Script Host shortcuts; it returns an empty string when nothing matches.
 * GetSolviraDataFolder passes that target's directory through a chain of fallbacks: a .path file
 * there, or a folder under LocalLow.
 */
using System;
using System.IO;
using UnityEngine;

public class ProgramFinder : MonoBehaviour {
    public static string FindByDisplayName(string name) {
        //Get all shortcuts
        if (Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) == "") return "";
        var myDir = new DirectoryInfo(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));
        // The name is wrapped in wildcards and all subfolders are searched, so "Foo" matches "My
        // Foo App.lnk" at any depth. Matches are tried in the order GetFiles returns them.
        FileInfo[] FileList = myDir.GetFiles("*" + name + "*", SearchOption.AllDirectories);
        foreach (FileInfo fileItem in FileList) {
            if (File.Exists(fileItem.FullName)) {
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)
                    new IWshRuntimeLibrary.WshShell().CreateShortcut(fileItem.FullName);
                string shortcutTarget = shortcut.TargetPath;

                //We check if it links to a file.
                if (File.Exists(shortcutTarget)) {
                    // The first shortcut whose target is an existing file wins. Shortcuts to
                    // folders or missing files are skipped.
                    return shortcutTarget;
                }
            }
        }
        return "";
    }

    public static string GetSolviraDataFolder() {
        string[] displayNameToSearch = { "GestionPatient" };

        string shortcutTarget;
        DirectoryInfo physicalFolderInfo;
        // Every branch inside returns, so only the first display name that yields a shortcut is
        // used and later names are never tried.
        foreach (var currentDisplayName in displayNameToSearch) {
            shortcutTarget = FindByDisplayName(currentDisplayName);

            //We check if it links to a file.
            if (shortcutTarget != "") {
                var fileTargeted = new FileInfo(shortcutTarget);

                physicalFolderInfo = fileTargeted.Directory;
                // The first .path file takes priority over the second. Its whole text, unmodified,
                // must name an existing directory; otherwise the LocalLow folder of the same name
                // is returned.
                if (File.Exists(physicalFolderInfo.FullName + "/GPData.path")) {
                    using (var sr = new StreamReader(physicalFolderInfo.FullName + "/GPData.path")) {
                        string path = sr.ReadToEnd();
                        if (path != null && path != "" && Directory.Exists(path)) {
                            return path;
                        } else {
                            // LocalApplicationData plus /../LocalLow reaches the sibling LocalLow
                            // folder, e.g. AppData\Local\..\LocalLow.
                            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                "/../LocalLow/Solvira/GPData";
                        }
                    }
                }


                else if (File.Exists(physicalFolderInfo.FullName + "/SolviraData.path")) {
                    using (var sr = new StreamReader(
                               physicalFolderInfo.FullName + "/SolviraData.path")) {
                        string path = sr.ReadToEnd();
                        if (path != null && path != "" && Directory.Exists(path)) {
                            return path;
                        } else {
                            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                "/../LocalLow/Solvira/SolviraData";
                        }
                    }
                } else if (Directory.Exists(Environment.GetFolderPath(
                                                Environment.SpecialFolder.LocalApplicationData) +
                                            "/../LocalLow/Solvira/SolviraData")) {
                    return Environment.GetFolderPath(
                               Environment.SpecialFolder.LocalApplicationData) +
                           "/../LocalLow/Solvira/SolviraData";
                } else {
                    return Environment.GetFolderPath(
                               Environment.SpecialFolder.LocalApplicationData) +
                           "/../LocalLow/Solvira/GPData";
                }
            }
        }

        // Reached only when no display name resolves to a shortcut target.
        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
            "/../LocalLow/Solvira/GPData";
    }
}
