// Stand-in for IWshRuntimeLibrary, the COM interop of the Windows Script Host object model. It
// holds only the members the project calls: WshShell.CreateShortcut and IWshShortcut.TargetPath.
//
// CreateShortcut(path) opens a shortcut (.lnk) file as WSH does: when the file exists, its target
// is read from the Shell Link binary format (MS-SHLLINK): the LinkInfo's local base path plus its
// common path suffix (Unicode fields when present), else the network share name plus suffix, else
// the environment-variable target block, else the relative path taken from the link's folder. A
// missing file gives a new shortcut with an empty target, and so does a file whose header is not a
// shell link's. Paths are returned as written in the link (Windows paths). A path not ending in
// .lnk is refused with a COMException, as WSH refuses it (WSH's .url shortcuts are not modelled).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            if (PathLink == null || !PathLink.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException("The shortcut pathname must end with .lnk or .url.");
            }
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string targetPath;

        public WshShortcut(string pathLink)
        {
            targetPath = "";
            if (File.Exists(pathLink))
            {
                try
                {
                    targetPath = ShellLink.ReadTarget(File.ReadAllBytes(pathLink), Path.GetDirectoryName(Path.GetFullPath(pathLink))) ?? "";
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public string TargetPath
        {
            get { return targetPath; }
        }
    }

    /// <summary>Reads a shell link's target (MS-SHLLINK).</summary>
    internal static class ShellLink
    {
        private const int HeaderSize = 0x4C;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        // LinkFlags
        private const uint HasLinkTargetIDList = 0x1;
        private const uint HasLinkInfo = 0x2;
        private const uint HasName = 0x4;
        private const uint HasRelativePath = 0x8;
        private const uint HasWorkingDir = 0x10;
        private const uint HasArguments = 0x20;
        private const uint HasIconLocation = 0x40;
        private const uint IsUnicode = 0x80;
        private const uint HasExpString = 0x200;

        // LinkInfoFlags
        private const uint VolumeIDAndLocalBasePath = 0x1;
        private const uint CommonNetworkRelativeLinkAndPathSuffix = 0x2;

        private const uint EnvironmentVariableDataBlockSignature = 0xA0000001;

        /// <summary>The link's target, or null when the data is not a shell link or names none.</summary>
        public static string ReadTarget(byte[] data, string linkFolder)
        {
            if (data.Length < HeaderSize || BitConverter.ToUInt32(data, 0) != HeaderSize)
            {
                return null;
            }
            byte[] clsid = new byte[16];
            Array.Copy(data, 4, clsid, 0, 16);
            if (new Guid(clsid) != LinkClsid)
            {
                return null;
            }
            try
            {
                return ReadTarget(data, BitConverter.ToUInt32(data, 0x14), linkFolder);
            }
            catch (ArgumentException)
            {
                return null; // truncated or damaged structure
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
        }

        private static string ReadTarget(byte[] data, uint flags, string linkFolder)
        {
            int offset = HeaderSize;
            if ((flags & HasLinkTargetIDList) != 0)
            {
                offset += 2 + BitConverter.ToUInt16(data, offset);
            }

            string fromLinkInfo = null;
            if ((flags & HasLinkInfo) != 0)
            {
                fromLinkInfo = ReadLinkInfo(data, offset);
                offset += (int)BitConverter.ToUInt32(data, offset);
            }
            if (!string.IsNullOrEmpty(fromLinkInfo))
            {
                return fromLinkInfo;
            }

            // StringData: NAME, RELATIVE_PATH, WORKING_DIR, COMMAND_LINE_ARGUMENTS, ICON_LOCATION.
            bool unicode = (flags & IsUnicode) != 0;
            string relativePath = null;
            foreach (uint present in new[] { HasName, HasRelativePath, HasWorkingDir, HasArguments, HasIconLocation })
            {
                if ((flags & present) == 0)
                {
                    continue;
                }
                int count = BitConverter.ToUInt16(data, offset);
                offset += 2;
                int length = unicode ? count * 2 : count;
                string text = unicode ? Encoding.Unicode.GetString(data, offset, length) : Ansi(data, offset, length);
                offset += length;
                if (present == HasRelativePath)
                {
                    relativePath = text;
                }
            }

            if ((flags & HasExpString) != 0)
            {
                string expanded = ReadEnvironmentTarget(data, offset);
                if (!string.IsNullOrEmpty(expanded))
                {
                    return expanded;
                }
            }

            if (!string.IsNullOrEmpty(relativePath))
            {
                return Path.GetFullPath(Path.Combine(linkFolder, relativePath.Replace('\\', Path.DirectorySeparatorChar)));
            }
            return null;
        }

        private static string ReadLinkInfo(byte[] data, int start)
        {
            uint headerSize = BitConverter.ToUInt32(data, start + 4);
            uint infoFlags = BitConverter.ToUInt32(data, start + 8);
            int localBasePathOffset = (int)BitConverter.ToUInt32(data, start + 16);
            int networkLinkOffset = (int)BitConverter.ToUInt32(data, start + 20);
            int suffixOffset = (int)BitConverter.ToUInt32(data, start + 24);
            bool hasUnicode = headerSize >= 0x24;

            string suffix = hasUnicode && BitConverter.ToUInt32(data, start + 32) != 0
                ? UnicodeZ(data, start + (int)BitConverter.ToUInt32(data, start + 32))
                : AnsiZ(data, start + suffixOffset);

            if ((infoFlags & VolumeIDAndLocalBasePath) != 0)
            {
                string basePath = hasUnicode && BitConverter.ToUInt32(data, start + 28) != 0
                    ? UnicodeZ(data, start + (int)BitConverter.ToUInt32(data, start + 28))
                    : AnsiZ(data, start + localBasePathOffset);
                return basePath + suffix;
            }
            if ((infoFlags & CommonNetworkRelativeLinkAndPathSuffix) != 0)
            {
                int network = start + networkLinkOffset;
                int netNameOffset = (int)BitConverter.ToUInt32(data, network + 8);
                string netName = netNameOffset > 0x14 && BitConverter.ToUInt32(data, network + 20) != 0
                    ? UnicodeZ(data, network + (int)BitConverter.ToUInt32(data, network + 20))
                    : AnsiZ(data, network + netNameOffset);
                return suffix == "" ? netName : netName.TrimEnd('\\') + "\\" + suffix;
            }
            return null;
        }

        /// <summary>The target of the EnvironmentVariableDataBlock in ExtraData, variables expanded.</summary>
        private static string ReadEnvironmentTarget(byte[] data, int offset)
        {
            while (offset + 8 <= data.Length)
            {
                uint size = BitConverter.ToUInt32(data, offset);
                if (size < 4)
                {
                    break; // TerminalBlock
                }
                if (BitConverter.ToUInt32(data, offset + 4) == EnvironmentVariableDataBlockSignature && size >= 0x314)
                {
                    string target = UnicodeZ(data, offset + 8 + 260, 520);
                    if (target == "")
                    {
                        target = AnsiZ(data, offset + 8, 260);
                    }
                    return Environment.ExpandEnvironmentVariables(target);
                }
                offset += (int)size;
            }
            return null;
        }

        private static string Ansi(byte[] data, int offset, int length)
        {
            return AnsiEncoding().GetString(data, offset, length);
        }

        private static string AnsiZ(byte[] data, int offset, int max = int.MaxValue)
        {
            int end = offset;
            while (end < data.Length && end - offset < max && data[end] != 0)
            {
                end++;
            }
            return Ansi(data, offset, end - offset);
        }

        private static string UnicodeZ(byte[] data, int offset, int maxBytes = int.MaxValue)
        {
            int end = offset;
            while (end + 1 < data.Length && end - offset < maxBytes && (data[end] != 0 || data[end + 1] != 0))
            {
                end += 2;
            }
            return Encoding.Unicode.GetString(data, offset, end - offset);
        }

        /// <summary>The system's ANSI code page of a Western Windows (1252), or Latin-1 without it.</summary>
        private static Encoding AnsiEncoding()
        {
            try
            {
                return Encoding.GetEncoding(1252);
            }
            catch (ArgumentException)
            {
                return Encoding.GetEncoding("iso-8859-1");
            }
            catch (NotSupportedException)
            {
                return Encoding.GetEncoding("iso-8859-1");
            }
        }
    }
}
