// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary), whose interop assembly is
// generated from a Windows type library and cannot be made here. Only what the start menu calls:
// WshShell.CreateShortcut(path) and IWshShortcut.TargetPath, read out of the .lnk file itself.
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
        public object CreateShortcut(string path)
        {
            return new WshShortcut(ReadLocalTarget(path));
        }

        private class WshShortcut : IWshShortcut
        {
            public WshShortcut(string target)
            {
                TargetPath = target;
            }

            public string TargetPath { get; private set; }
        }

        /// <summary>
        /// The local path of a shell link's LinkInfo: LocalBasePath followed by CommonPathSuffix,
        /// in their Unicode form when the LinkInfo has one. "" for anything else.
        /// </summary>
        private static string ReadLocalTarget(string path)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C)
                    return "";
                int flags = BitConverter.ToInt32(data, 0x14);
                int pos = 0x4C;
                if ((flags & 0x1) != 0)
                    pos += 2 + BitConverter.ToUInt16(data, pos);
                if ((flags & 0x2) == 0)
                    return "";
                int headerSize = BitConverter.ToInt32(data, pos + 4);
                int infoFlags = BitConverter.ToInt32(data, pos + 8);
                if ((infoFlags & 0x1) == 0)
                    return "";
                if (headerSize >= 0x24)
                {
                    return ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x1C), true)
                        + ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x20), true);
                }
                return ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x10), false)
                    + ReadString(data, pos + BitConverter.ToInt32(data, pos + 0x18), false);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string ReadString(byte[] data, int start, bool unicode)
        {
            int width = unicode ? 2 : 1;
            int end = start;
            while (data[end] != 0 || (unicode && data[end + 1] != 0))
                end += width;
            return (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, start, end - start);
        }
    }
}
