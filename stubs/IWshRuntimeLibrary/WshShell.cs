// Stands in for IWshRuntimeLibrary (the Windows Script Host object model, a COM library; not
// served): the ink overlay's launcher (010) opens a dropped .lnk file with CreateShortcut and
// takes its TargetPath. The target is read from the file in the shell link binary format: the
// local base path and common path suffix (or the network share name and suffix) of its LinkInfo.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        /// <summary>
        /// As the Windows Script Host does, a path with no shortcut file gives a shortcut with an empty target.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(File.Exists(PathLink) ? ReadTarget(File.ReadAllBytes(PathLink)) : "");
        }

        private const int HeaderSize = 0x4C;
        private const int HasLinkTargetIDList = 0x1;
        private const int HasLinkInfo = 0x2;
        private const int VolumeIDAndLocalBasePath = 0x1;
        private const int CommonNetworkRelativeLinkAndPathSuffix = 0x2;

        private static string ReadTarget(byte[] data)
        {
            if (data.Length < HeaderSize || BitConverter.ToInt32(data, 0) != HeaderSize)
                throw new FormatException("Not a shell link file.");
            int flags = BitConverter.ToInt32(data, 0x14);
            int offset = HeaderSize;
            if ((flags & HasLinkTargetIDList) != 0)
                offset += 2 + BitConverter.ToUInt16(data, offset);
            if ((flags & HasLinkInfo) == 0)
                return "";

            int infoHeaderSize = BitConverter.ToInt32(data, offset + 4);
            int infoFlags = BitConverter.ToInt32(data, offset + 8);
            // Headers of 0x24 bytes or more also give the Unicode forms of the two paths.
            bool unicode = infoHeaderSize >= 0x24;
            string suffix = unicode
                ? ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x20), true)
                : ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x18), false);
            string basePath;
            if ((infoFlags & VolumeIDAndLocalBasePath) != 0)
            {
                basePath = unicode
                    ? ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x1C), true)
                    : ReadString(data, offset + BitConverter.ToInt32(data, offset + 0x10), false);
            }
            else if ((infoFlags & CommonNetworkRelativeLinkAndPathSuffix) != 0)
            {
                int network = offset + BitConverter.ToInt32(data, offset + 0x14);
                basePath = ReadString(data, network + BitConverter.ToInt32(data, network + 8), false);
            }
            else
            {
                return "";
            }
            if (suffix.Length > 0 && !basePath.EndsWith("\\"))
                basePath += "\\";
            return basePath + suffix;
        }

        /// <summary>
        /// A NUL-terminated string: UTF-16 or in the system's code page.
        /// </summary>
        private static string ReadString(byte[] data, int start, bool unicode)
        {
            int end = start;
            if (unicode)
            {
                while (data[end] != 0 || data[end + 1] != 0)
                    end += 2;
                return Encoding.Unicode.GetString(data, start, end - start);
            }
            while (data[end] != 0)
                end++;
            return Encoding.Default.GetString(data, start, end - start);
        }

        private class WshShortcut : IWshShortcut
        {
            public WshShortcut(string targetPath)
            {
                TargetPath = targetPath;
            }

            public string TargetPath { get; private set; }
        }
    }
}
