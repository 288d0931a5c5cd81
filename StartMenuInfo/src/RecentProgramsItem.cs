/*
 * One entry of the recently started programs list, with context-menu actions on the registry
 * record behind it. Deleting removes the entry's value from the UserAssist Count key, and pinning
 * does the same before copying the shortcut into the pinned Start menu folder. Excute starts the
 * program; only after a successful start does WriteBack2Reg increment the stored count and stamp
 * the current time into that binary value. After a menu action, the recent list is rebuilt through
 * RecentProgramsMode.Get.
 */
using System.Windows;
using System;
using CLIDelegate;
using IWshRuntimeLibrary;
using System.IO;
using Microsoft.Win32;

namespace StartMenuInfo
{
    /// <summary>
    /// An entry in the recently started programs list, tied to the UserAssist value named
    /// sRot13Path.
    /// </summary>
    public class RecentProgramsItem : ProgramsItem
    {
        public DateTime sTime { get; set; }
        //windows中的编码名称
        public string sRot13Path { get; set; }

        /// <summary>
        /// Resolves the target of the shortcut at strPath through the WSH COM shortcut object; no
        /// existence check is made first.
        /// </summary>
        public string GetRealPathByLnk()
        {
            IWshRuntimeLibrary.IWshShortcut _shortcut = null;
            WshShell _shell = new WshShell();
            _shortcut = (IWshRuntimeLibrary.IWshShortcut)_shell.CreateShortcut(strPath);
            string str = _shortcut.TargetPath.ToString();
            return str;
        }

        private void BtnMenuMsg(string str)
        {
            if (str == "deletefromlist")
            {
                DeleteItemFromList();
                RecentProgramsMode.Get();
            }
            else if (str == "pintostartmenu")
            {
                // Removing the registry value takes the entry out of the recent list. The copied
                // file then appears in the pinned folder, where PinnedProgramMode's watcher adds
                // it if Get has started one.
                DeleteItemFromList();
                string sItem = System.IO.Path.GetFileName(strPath);
                string lnkPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                lnkPath += "\\Microsoft\\Internet Explorer\\Quick Launch\\User Pinned\\StartMenu\\";
                lnkPath += sItem;

                // An already pinned shortcut with the same file name is overwritten.
                System.IO.File.Copy(strPath, lnkPath, true);
                RecentProgramsMode.Get();
            }


        }

        /// <summary>
        /// The pin caption goes in the third argument, where PinnedProgramItem passes an empty
        /// string and puts its unpin caption in the fourth.
        /// </summary>
        public override void PopContextMenu(int handle)
        {
            string str1 = ZwTranslator.LanguageMode.LanguageDir["JMPDELETEFROMLIST"].ToString();
            string str2 = ZwTranslator.LanguageMode.LanguageDir["PINTOSTARTMENU"].ToString();
            MenuShell.PopMenuByType(strPath, str1, str2, "", handle, BtnMenuMsg);
        }

        private void OpenItemUi(object sender, RoutedEventArgs e)
        {
            OpenItem();
        }

        private void RunAsAdministratorUi(object sender, RoutedEventArgs e)
        {
            RunAsAdministrator();
        }


        private void LockToTaskBarUi(object sender, RoutedEventArgs e)
        {
            LockToTaskBar();
        }

        private void AppendToStartMenuUi(object sender, RoutedEventArgs e)
        {
            AppendToStartMenu();
        }

        private void DeleteItemFromListUi(object sender, RoutedEventArgs e)
        {
            DeleteItemFromList();
        }

        private void ShowPropertyUi(object sender, RoutedEventArgs e)
        {
            ShowProperty(strPath);
        }
        /// <summary>
        /// RecentProgramItem从最近启动的列表删除 必须修改此项才会起作用
        /// </summary>
        /// <returns></returns>
        public override bool DeleteItemFromList()
        {
            // Returns false only if the Count key cannot be opened for writing; a missing value is
            // not an error, because throwOnMissingValue is false.
            RegistryKey regRootKey = Registry.CurrentUser;
            RegistryKey key1 = MyRegistry.OpenSubKey(regRootKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}\Count", true);
            if (key1 == null)
                return false;

            MyRegistry.DeleteValue(key1, sRot13Path, false);
            key1.Close();

            return true;

        }

        /// <summary>
        /// Returns false when strPath is missing, when Process.Start starts no new process and
        /// returns null, or when starting throws; the registry is updated only after a started
        /// process.
        /// </summary>
        public override bool Excute()
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            try
            {
                if (System.Diagnostics.Process.Start(strPath) == null)
                    return false;
                else
                {
                    WriteBack2Reg();
                    return true;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Updates the value named sRot13Path in place. Any exception is swallowed, and the finally
        /// block closes the key on every path.
        /// </summary>
        private void WriteBack2Reg()
        {
            RegistryKey key1 = null;
            try
            {
                RegistryKey regRootKey = Registry.CurrentUser;
                key1 = MyRegistry.OpenSubKey(regRootKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}\Count", true);
                if (key1 != null)
                {
                    object obj = MyRegistry.GetValue(key1, sRot13Path);
                    if (obj != null)
                    {
                        // Only a value of exactly 72 bytes is rewritten; any other length is left
                        // unchanged.
                        byte[] reg_obj = obj as byte[];
                        //00000000  58 d4 b3 e3 07 00 00 00  04 00 00 00 0b 00 00 00
                        //00000010  02 00 00 00 00 00 00 00  00 00 80 bf 00 00 80 bf

                        if (reg_obj.Length == 72)
                        {
                            // Reads the 32-bit count at offset 4; at 10000 it restarts, so 10000
                            // becomes 1, while e.g. 8 becomes 9.
                            int Count = System.BitConverter.ToInt32(reg_obj, 4);
                            if (Count == 10000)
                                Count = 0;
                            Count++;
                            byte[] r = System.BitConverter.GetBytes(Count);

                            // The new count is written to both offset 4 and offset 12.
                            System.Buffer.BlockCopy(r, 0, reg_obj, 4, 4);
                            System.Buffer.BlockCopy(r, 0, reg_obj, 12, 4);

                            DateTime t_now = DateTime.Now;
                            // The current time as a FILETIME, 100-nanosecond ticks since 1601 UTC,
                            // fills the last 8 bytes, offsets 60 to 67.
                            long fileTime = t_now.ToFileTime();
                            byte[] f = System.BitConverter.GetBytes(fileTime);
                            System.Buffer.BlockCopy(f, 0, reg_obj, 60, 8);
                            // Stored back as a binary value under the same name.
                            MyRegistry.SetValue(key1, sRot13Path, reg_obj, RegistryValueKind.Binary);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();

            }
            finally
            {
                if (key1 != null)
                    key1.Close();
            }
        }
    }
}
