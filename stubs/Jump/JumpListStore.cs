// Stand-in for the native Jump.dll, which read Windows' own jump lists and is not part of this code.
// A program's jump list here is the user's recent documents (the shortcuts in the Recent folder)
// whose file type opens with that program, newest first, at most 10, in the recent group.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using IWshRuntimeLibrary;

namespace Jump
{
    public class JumpEntry
    {
        public string Program;
        public string Document;
        public int GroupType;
        public string GroupName;
    }

    public static class JumpListStore
    {
        public const int TYPE_RECENT = 0;
        private const int MaxEntries = 10;

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint AssocQueryString(int flags, int str, string pszAssoc, string pszExtra, StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// The entries of the program that lnkPath points at (lnkPath itself when it is no
        /// shortcut); none when anything fails.
        /// </summary>
        public static List<JumpEntry> Load(string lnkPath)
        {
            List<JumpEntry> ret = new List<JumpEntry>();
            try
            {
                if (string.IsNullOrEmpty(lnkPath))
                    return ret;
                WshShell shell = new WshShell();
                string program = ((IWshShortcut)shell.CreateShortcut(lnkPath)).TargetPath;
                if (program.Length == 0)
                    program = lnkPath;

                Dictionary<string, string> opener = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                DirectoryInfo recent = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent));
                foreach (FileInfo lnk in recent.GetFiles("*.lnk").OrderByDescending(f => f.LastWriteTime))
                {
                    string document = ((IWshShortcut)shell.CreateShortcut(lnk.FullName)).TargetPath;
                    string ext = Path.GetExtension(document);
                    if (ext.Length == 0 || !File.Exists(document))
                        continue;
                    if (!opener.ContainsKey(ext))
                        opener[ext] = Executable(ext);
                    if (string.Compare(opener[ext], program, true) != 0)
                        continue;
                    ret.Add(new JumpEntry { Program = program, Document = document, GroupType = TYPE_RECENT, GroupName = "Recent" });
                    if (ret.Count >= MaxEntries)
                        break;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        private static string Executable(string ext)
        {
            const int ASSOCSTR_EXECUTABLE = 2;
            StringBuilder sb = new StringBuilder(1024);
            uint size = (uint)sb.Capacity;
            if (AssocQueryString(0, ASSOCSTR_EXECUTABLE, ext, null, sb, ref size) != 0)
                return "";
            return sb.ToString();
        }
    }
}
