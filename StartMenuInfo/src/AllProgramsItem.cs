/*
 * Builds the tree of start-menu program entries and records launched programs in the current
 * user's UserAssist registry counters. A folder item fills its Children either by scanning the
 * file system (NextDir) or through the MenuShell enumerator (ComNextDir); calling either one again
 * clears the list. Launching a non-folder item, directly or through a shell-menu "open"/"Play"
 * verb, resolves its shortcut target and skips it if a recent entry already points there.
 * Otherwise it converts the path to its rotated, folder-expanded value name and bumps that name's
 * 72-byte counter record, then refreshes RecentProgramsMode.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Diagnostics;
using Microsoft.Win32;
using CLIDelegate;
using IWshRuntimeLibrary;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace StartMenuInfo
{
    public class AllProgramsItem : ProgramsItem
    {
        public IntPtr m_idl_list = (IntPtr)0;

        /// <summary>
        /// With PreserveSig false, a failing HRESULT is thrown as an exception and the Guid comes
        /// back as the return value; the rotation helper uses the out-parameter overload below,
        /// which returns the HRESULT as an int instead.
        /// </summary>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern Guid CLSIDFromString(string lpsz);

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        private static extern int CLSIDFromString(string lpsz, out Guid guid);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid,
           uint dwFlags, IntPtr hToken, out string pszPath);

        public ObservableCollection<AllProgramsItem> Children
        { get; set; }

        public AllProgramsItem()
        {
            Children = new ObservableCollection<AllProgramsItem>();
        }

        /// <summary>
        /// Used as the per-entry callback for MenuShell.EnumFloder; the name is the file name
        /// without its extension, even for folders.
        /// </summary>
        public void AddChildEntry(string str, bool bDir)
        {     
            AllProgramsItem temp = new AllProgramsItem()
            {
                strPath = str,
                strIcon = GetIcon(str, bDir),
                bDir = bDir,
                strName = Path.GetFileNameWithoutExtension(str),
            };
            Children.Add(temp);
        }

        /// <summary>
        /// Loads the path as a shell shortcut through the WSH COM object and returns its target;
        /// any exception is written to the console and turns into an empty string.
        /// </summary>
        private static string GetLnkPath(string str)
        {
            try
            {
                String mTarPath;
                IWshRuntimeLibrary.IWshShortcut shortcut = null;
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                shortcut = shell.CreateShortcut(str) as IWshRuntimeLibrary.IWshShortcut;
                mTarPath = shortcut.TargetPath.ToString();
                return mTarPath;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// 判断是否已经存在同样的快捷方式
        /// </summary>
        private static bool IsSameLnk(string str1)
        {
            // An empty target, from a failed or unreadable shortcut, counts as a duplicate, so
            // nothing gets written for it.
            String mTarPath = GetLnkPath(str1);
            if (mTarPath.Length == 0)
            {
                return true;
            }
            // Each recent item's shortcut is resolved again on every call, so the cost grows with
            // the size of the recent list.
            foreach (RecentProgramsItem item in RecentProgramsMode._mode)
            {
                if (mTarPath == GetLnkPath(item.strPath))
                    return true;
            }
            return false;
        }

        private static string _GetStringFromRot13(string strBuff)
        {
            //这个方法里面的字符被加密成· A->Z 往后移13位，a->z
            //往后移13位，比如H，就是A->N B->O C->P

            char[] buffer = strBuff.ToCharArray();
            // Letters move 13 places within their own case, so running the method twice on plain
            // ASCII gives back the input; digits, punctuation and other characters are left
            // unchanged.
            for (int index = 0; index < strBuff.Length; ++index)
            {
                if ((buffer[index] >= 'A' && buffer[index] <= 'M'))
                    buffer[index] = Convert.ToChar(Convert.ToInt16(buffer[index]) + 13);
                else if ((buffer[index] > 'M' && buffer[index] <= 'Z'))
                    buffer[index] = Convert.ToChar(Convert.ToInt16(buffer[index]) - 13);
                else if ((buffer[index] >= 'a' && buffer[index] <= 'm'))
                    buffer[index] = Convert.ToChar(Convert.ToInt16(buffer[index]) + 13);
                else if ((buffer[index] > 'm' && buffer[index] <= 'z'))
                    buffer[index] = Convert.ToChar(Convert.ToInt16(buffer[index]) - 13);
            }
            string strout = new string(buffer);

            // The text from the start through the first '}' is parsed as a folder GUID, resolved
            // to that known folder's path, and substituted back in; anything after the brace is
            // kept as it is.
            if(strout.Contains("{")&& strout.Contains("}"))
            {
                string label = strout.Substring(0, strout.IndexOf("}")+1);
                Guid rfid;
                CLSIDFromString(label, out rfid );
                string strPath;
                SHGetKnownFolderPath(rfid, 0x00008000, IntPtr.Zero,out strPath );
                
                strout = strout.Replace(label, strPath);
            }
            return strout;
        }

        private static void WriteRegToRecent(string strPath)
        {  
            // Duplicate or unresolvable shortcuts return before the registry is opened, so no key
            // is left open on that path.
            if (IsSameLnk(strPath))
                return;
            string strTemp = _GetStringFromRot13(strPath);
            string strFlod = @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}\Count";
            RegistryKey ct = MyRegistry.OpenSubKey(Registry.CurrentUser,strFlod, true);

            // The FILETIME value is 100-ns ticks since 1601 UTC, stored as 8 bytes in machine byte
            // order at offset 60 of the record.
            DateTime dt = System.DateTime.Now ;
            long lDateTime = dt.ToFileTime();
            byte[] arDateTime= BitConverter.GetBytes(lDateTime);
            // A missing Count key ends the method quietly, with nothing recorded.
            if (ct == null) return;
            object RevObj = MyRegistry.GetValue(ct,strTemp);
            if (RevObj == null)
            {
                //要往里面写数据的时候一次性写进去，逐个写入的话会有相关进程引用UEME_CTLSESSION导致失败
                //用途可能是中间状态不能写入，要一次性写入完成
                byte[] arVal = Enumerable.Repeat((byte)0, 72).ToArray();
                // On a freshly zeroed buffer this always reads 0, so a new record starts with the
                // counter at 1 at both offsets 4 and 12.
                int tData = BitConverter.ToInt32(arVal,4);
                if (tData == 10000)
                {
                    tData = 0;
                }
                tData++;
                byte[] arData = BitConverter.GetBytes(tData);
                Buffer.BlockCopy(arData, 0, arVal, 4, 4);
                Buffer.BlockCopy(arData, 0, arVal, 12, 4);               
                Buffer.BlockCopy(arDateTime,0,arVal,60,8);
                MyRegistry.SetValue(ct, strTemp, arVal, RegistryValueKind.Binary);
            }
            else
            {
                byte[] arVal = RevObj as byte[];
                // Existing values of any length other than 72 bytes are left untouched.
                if (arVal.Length == 72)
                {
                    // The counter wraps at 10000: a stored 5 becomes 6, while a stored 10000
                    // resets to 0 and is written back as 1.
                    int tData = BitConverter.ToInt32(arVal, 4);
                    if (tData == 10000)
                    {
                        tData = 0;
                    }
                    tData++;
                    byte[] arData = BitConverter.GetBytes(tData);
                    Buffer.BlockCopy(arData, 0, arVal, 4, 4);
                    Buffer.BlockCopy(arData, 0, arVal, 12, 4);
                    Buffer.BlockCopy(arDateTime, 0, arVal, 60, 8);
                    MyRegistry.SetValue(ct, strTemp, arVal, RegistryValueKind.Binary);
                }
            }
            ct.Close();
        }

        /// <summary>
        /// Only the "open" and "Play" verbs on non-folders are recorded; every other verb, and any
        /// folder, is ignored.
        /// </summary>
        public void OnMenuVerb(string strFlag)
        {
            if (strFlag == "open" || strFlag == "Play")
            {
                if (!this.bDir)
                {
                    WriteRegToRecent(this.strPath);
                    RecentProgramsMode.Get(-1);
                }
            }
        }

        /// <summary>
        /// Items without a path get no menu; otherwise OnMenuVerb is handed over so that verbs
        /// chosen from the shell menu are recorded.
        /// </summary>
        public override void PopMenuExCallback(int handle)
        {
            if (strPath != null)
            {
                CLIDelegate.MenuShell.PopMenuExCallBack(strPath,handle, OnMenuVerb);
            }
        }

        /// <summary>
        /// Returns false for missing files, for a start that yields no process object, or on any
        /// exception; a successful start is recorded and the recent list is reloaded.
        /// </summary>
        public override bool Excute()
        {
            try
            {
                if (!File.Exists(strPath))
                    return false;
                // The launch result is captured before the registry write, so a failure while
                // recording still reaches the catch and returns false.
                bool bRet = Process.Start(strPath) == null ? false : true;
                WriteRegToRecent(this.strPath);
                RecentProgramsMode.Get(-1);
                return bRet;
            }
            catch(Exception e)
            {
                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Works as an expand/collapse toggle: a populated list is cleared and the method returns,
        /// and an empty list is filled from the directory.
        /// </summary>
        public void NextDir()
        {
            if (Children.Count > 0)
            {
                Children.Clear();
                return ;
            }
            Children.Clear();

            DirectoryInfo dir = new DirectoryInfo(this.strPath);
 
            if (!Directory.Exists(strPath))
                return;

            foreach (FileInfo next in dir.GetFiles())
            {
                // Attributes are flags, so their string form holds "Hidden" whenever that flag is
                // set; removing it changes the length, and such entries are skipped.
                string strTemp = next.Attributes.ToString();
                string strTemp1 = strTemp.Replace("Hidden", "");
                if (strTemp.Length != strTemp1.Length)
                    continue;
                AllProgramsItem temp = new AllProgramsItem()
                {
                    strPath = next.FullName,
                    strIcon = GetIcon(next.FullName,false),
                    bDir = false,
                    strName = Path.GetFileNameWithoutExtension(next.Name),
                };
                Children.Add(temp);
            }

            // Folders are added after all files, so files come first in Children, each group in
            // the order the file system returns it.
            foreach (DirectoryInfo next in dir.GetDirectories())
            {
                string strTemp = next.Attributes.ToString();
                string strTemp1 = strTemp.Replace("Hidden", "");
                if (strTemp.Length != strTemp1.Length)
                    continue;

                AllProgramsItem temp = new AllProgramsItem()
                {
                    strPath = next.FullName,
                    strIcon = GetIcon(next.FullName,true),
                    bDir = true,
                    strName = next.Name,
                };
                Children.Add(temp);
            }
            // An empty or missing directory still gets one placeholder child, whose path and name
            // are both AllProgramsMode.strEmptyName and whose icon comes from GetEmptyIcon.
            if (Children.Count == 0)
            {
                AllProgramsItem temp = new AllProgramsItem()
                {
                    strPath = AllProgramsMode.strEmptyName,
                    strIcon = GetEmptyIcon(),
                    bDir = false,
                    strName = AllProgramsMode.strEmptyName,
                };
                Children.Add(temp);
            }
        }

        public void ComNextDir()
        {
            // Same toggle as NextDir, but entries arrive through AddChildEntry, one call per item.
            if (Children.Count > 0)
            {
                Children.Clear();
                return;
            }
            Children.Clear();

            // EnumFloder calls AddChildEntry once for each entry under strPath; unlike NextDir, no
            // hidden filter or empty placeholder is applied here.
            CLIDelegate.MenuShell shell = new CLIDelegate.MenuShell();
            shell.EnumFloder(strPath, AddChildEntry);
        }
    }
}
