/*
 * Builds the list of recently opened documents from the RecentDocs registry key and the user's
 * Recent folder. Each value whose name contains a digit is decoded to a display name, and names
 * also listed under the Folder subkey are dropped. The rest are kept only if a matching shortcut
 * exists in Recent and points to an existing file. Those are sorted by the shortcut's last access
 * time, newest first, and at most 15 are returned.
 */
using System;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;

namespace StartMenuInfo
{
    /// <summary>
    /// One recent document: FileName is the decoded registry name, FilePath the shortcut in Recent,
    /// and IconSource that shortcut's icon.
    /// </summary>
    public class RecentFileItem
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public BitmapSource IconSource { get; set; }
    }

    public class RecentFileMode
    {
        /// <summary>
        /// Cleared at the start of each GetMenu call.
        /// </summary>
        private static ObservableCollection<RecentFileItem> _mode = new ObservableCollection<RecentFileItem>();



        /// <summary>
        /// Callers must use the returned collection, because with 15 or fewer items _mode is
        /// replaced by a new instance instead of being filled.
        /// </summary>
        public static ObservableCollection<RecentFileItem> GetMenu()
        {
            _mode.Clear();
            RegistryKey key = Registry.CurrentUser;

            RegistryKey key1 = MyRegistry.OpenSubKey(key, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");
            if (key1 == null)
                return _mode;

            RegistryKey key2 = MyRegistry.OpenSubKey(key, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs\Folder");
            string[] sKeyValueF;
            List<string> listF = new List<string>();
            if (key2 != null)
            {
                sKeyValueF = MyRegistry.GetValueNames(key2);
                foreach (string keyName_Fold in sKeyValueF)
                {
                    // Only value names containing a digit are read; any other name is skipped.
                    if (Regex.IsMatch(keyName_Fold, @"[0-9]"))
                    {
                        object keyValueF = MyRegistry.GetValue(key2, keyName_Fold);
                        string sKeyValueName_Fold1 = ExtractUnicodeStringFromBinary(keyValueF);
                        listF.Add(sKeyValueName_Fold1);
                    }
                }
                key2.Close();
            }

            string strRecentPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Recent) + "\\";

            string[] sKeyValue;

            sKeyValue = MyRegistry.GetValueNames(key1);

            ObservableCollection<RecentFileItem> list = new ObservableCollection<RecentFileItem>();
            foreach (string keyName in sKeyValue)
            {
                if (Regex.IsMatch(keyName, @"[0-9]"))
                {
                    RecentFileItem item = new RecentFileItem();
                    object keyValue = MyRegistry.GetValue(key1, keyName);
                    string sKeyValueName1 = ExtractUnicodeStringFromBinary(keyValue);
                    bool bIsFoldItem = false;
                    // Exact, case-sensitive match against the decoded folder names.
                    foreach (string sF in listF)
                    {
                        if (sF == sKeyValueName1)
                        {
                            bIsFoldItem = true;
                            break;
                        }
                    }
                    if (!bIsFoldItem)
                    {

                        item.FileName = sKeyValueName1;
                        // The shortcut is looked up as Recent plus name plus ".lnk", e.g.
                        // "report.docx" becomes "...\Recent\report.docx.lnk".
                        item.FilePath = GetLnkPath(strRecentPath + sKeyValueName1);
                        item.IconSource = ProgramsItem.GetIcon(GetLnkPath(strRecentPath + sKeyValueName1), false);
                        if (ExsiteLnkPath(item.FilePath))
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            key1.Close();

            // Orders by the shortcut's LastAccessTime, not by the target's.
            list = new ObservableCollection<RecentFileItem>(list.OrderByDescending(item => GetAccessTime(item.FilePath)));

            // Example: 20 items are sorted and only the first 15 are copied into the cleared
            // _mode.
            if (list.Count <= 15)
                _mode = list;
            else
            {
                int index = 0;
                foreach (RecentFileItem i in list)
                {
                    if (index >= 15) break;
                    _mode.Add(i);
                    index++;
                }
            }
            return _mode;
        }

        /// <summary>
        /// True only if the shortcut exists and its target is an existing file; a folder target
        /// fails File.Exists.
        /// </summary>
        static bool ExsiteLnkPath(string strPath)
        {
            if (File.Exists(strPath))
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strPath);
                if (System.IO.File.Exists(link.TargetPath))
                    return true;
                return false;
            }
            return false;
        }

        static string GetLnkPath(string strPath)
        {
            string str = strPath;
            str += ".lnk";
            return str;
        }

        static DateTime GetAccessTime(string strLnk)
        {
            FileInfo fileInfo = new FileInfo(strLnk);
            return fileInfo.LastAccessTime;
        }


        #region 方法

        /// <summary>
        /// 从键值对中提取字符串
        /// </summary>
        /// <param name="keyObj"></param>
        /// <returns></returns>
        public static string ExtractUnicodeStringFromBinary(object keyObj)
        {
            // keyObj must not be null, or this first call throws.
            string output = keyObj.ToString();
            string classString = keyObj.GetType().ToString();
            // GetType().ToString() gives e.g. "System.Byte[]"; dropping the 7-character "System."
            // prefix leaves "Byte[]".
            classString = classString.Substring(7, classString.Length - 7);
            if (classString == "Byte[]")
            {
                output = "";
                Byte[] binValue = (Byte[])keyObj;
                // Decodes as UTF-16LE and stops at the first NUL, discarding the rest of the
                // binary value; e.g. bytes 61 00 62 00 00 00 … yield "ab".
                char[] charValue = Encoding.Unicode.GetChars(binValue);
                foreach (char ch in charValue)
                {
                    if (ch == '\0') break;
                    output += ch;
                }
            }
            return output;
        }

        #endregion
    }
}
