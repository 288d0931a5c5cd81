/*
 * Builds the list of recently run programs from the value names and data under the current user's
 * UserAssist Count registry key, and fills the shared _mode collection that every call returns. On
 * its first call Get starts GetDataFromReg on a background task and returns _mode at once, before
 * it is filled. That method reads and decodes the values off the caller's thread, fills _mode
 * through the application dispatcher, and then sets bFinish. Later Get calls, and every GetEx
 * call, rebuild _mode on the calling thread with GetDataFromRegEx, which repeats the same read,
 * decode, sort and pinned-item filtering. Each value name is a letter-rotated path, and a fixed
 * 8-byte slice of each value holds the last run time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Internationalization.Translator;
using Microsoft.Win32;

namespace StartMenuInfo
{
    public class RecentProgramsMode
    {
        #region not support lagacy

        /// <summary>
        /// With PreserveSig = false, the HRESULT is not returned. A failure code is raised as an
        /// exception, and the Guid comes back as the return value. GetStringFromRot13 calls the
        /// two-argument overload below instead, which returns the HRESULT and passes the Guid out.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern Guid CLSIDFromString(string lpsz);

        #endregion

        #region Init
        /// <summary>
        /// Full key path with its hive prefix, the form Registry.GetValue takes. The methods below
        /// open the same key relative to Registry.CurrentUser instead.
        /// </summary>
        public static string m_key = "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\UserAssist\\" +
                            "{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}" + "\\Count";

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        private static extern int CLSIDFromString(string lpsz, out Guid guid);

        /// <summary>
        /// Resolves a known-folder Guid to its path. The Guid is marshaled as a pointer to the
        /// struct, the path string comes back through the out parameter, and the return value is an
        /// HRESULT.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetKnownFolderPath(
         [MarshalAs(UnmanagedType.LPStruct)]Guid rfid,
                uint dwFlags,
         IntPtr hToken,
         out string pszPath
           );


        /// <summary>
        /// The one collection that Get and GetEx hand out. It is cleared and refilled in place
        /// rather than replaced, so a caller that holds the reference sees later refreshes.
        /// </summary>
        public static ObservableCollection<ProgramsItem> _mode = new ObservableCollection<ProgramsItem>();
        #endregion

        #region public Method

        /// <summary>
        /// bFirst makes only the first Get call start the background load. bFinish is set on the
        /// dispatcher thread after that load fills _mode, and until then later Get calls return
        /// _mode unchanged. If the registry key cannot be opened, the background load returns early
        /// and bFinish stays false, so Get never rebuilds and only GetEx does.
        /// </summary>
        static bool bFirst = true;
        static bool bFinish = false;
        /// <summary>
        /// An nMax of -1 means no count limit. Example: the first call Get(10) returns _mode at
        /// once, and the task later adds up to 10 items. A second call made before the task
        /// finishes returns the same collection untouched. A call made after it clears _mode and
        /// rebuilds it on the calling thread.
        /// </summary>
        public static ObservableCollection<ProgramsItem> Get(int nMax = -1)
        {
            if (bFirst)
            {
                bFirst = false;
                Task RecentTask = new Task(() => GetDataFromReg(nMax));
                RecentTask.Start();
                return _mode;
            }

            if (bFinish)
            {
                _mode.Clear();
                GetDataFromRegEx(nMax);
            }
            return _mode;
        }


        /// <summary>
        /// Rebuilds on the calling thread whatever bFirst and bFinish hold.
        /// </summary>
        public static ObservableCollection<ProgramsItem> GetEx(int nMax = -1)
        {
            _mode.Clear();
            GetDataFromRegEx(nMax);
            return _mode;
        }


        /// <summary>
        /// Synchronous counterpart of GetDataFromReg, with the same filters and ordering. It adds
        /// straight to _mode on the calling thread and leaves bFinish alone. It does not clear
        /// _mode itself, so both callers clear it first.
        /// </summary>
        private static void GetDataFromRegEx(int nMax)
        {
            RegistryKey rk = MyRegistry.OpenSubKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\" +
                            "{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}" + "\\Count");

            if (rk == null) return;
            // Holds the link targets already taken. When several entries resolve through
            // GetRealPathByLnk to the same target, only the first one met is kept. The list is not
            // sorted yet, so that first one follows registry value order, not the latest run time.
            // An empty result from GetRealPathByLnk skips this check.
            Dictionary<string, bool> strLnk = new Dictionary<string, bool>();
            strLnk.Add("", false);
            String[] valueNames = MyRegistry.GetValueNames(rk);

            ObservableCollection<RecentProgramsItem> RecentList = new ObservableCollection<RecentProgramsItem>();
            foreach (String name in valueNames)
            {
                // Only value names whose extension is in this exact all-lower or all-upper
                // spelling are read; a mixed-case extension is skipped.
                if (Path.GetExtension(name) == ".yax" || Path.GetExtension(name) == ".YAX")
                {
                    object objResult = rk.GetValue(name);
                    if (objResult == null) continue;
                    Byte[] RecentValue = objResult as byte[];
                    // Only 72-byte values are used. ToLastRunTime reads bytes 60 to 67, so it needs
                    // at least 68 bytes.
                    if (RecentValue.Length == 72)
                    {
                        // The name is decoded to a file path, and entries whose file no longer
                        // exists are dropped.
                        String filename = GetStringFromRot13(name);
                        if (File.Exists(filename))
                        {
                            RecentProgramsItem item = new RecentProgramsItem
                            {
                                sRot13Path = name,
                                sTime = ToLastRunTime(RecentValue),
                                strPath = filename,
                                strName = Path.GetFileNameWithoutExtension(filename),
                                strIcon = ProgramsItem.GetIcon(filename, false),
                                bDir = false
                            };

                            String LinkPath = item.GetRealPathByLnk();

                            if (LinkPath != "")
                            {
                                if (strLnk.ContainsKey(LinkPath)) continue;
                                else strLnk.Add(LinkPath, true);
                            }
                            if (item.strName == "Desktop" && Path.GetExtension(item.strPath) == ".lnk") //没用的Desktop项.
                                continue;

                            RecentList.Add(item);
                        }
                    }
                }
            }
            rk.Close();
            // Sorted newest first by the time read from each value, so the nMax cut below keeps
            // the most recent items.
            RecentList = new ObservableCollection<RecentProgramsItem>(RecentList.OrderByDescending(item => item.sTime));

            // 过滤掉之前已经位于常用软件列表中的项
            {
                ObservableCollection<ProgramsItem> pinnedList = PinnedProgramMode.GetComparer();

                foreach (RecentProgramsItem recent in RecentList)
                {
                    // With no limit, a recent item is dropped when any pinned item has the same
                    // name, even if its path differs. With a limit, an item is dropped only when
                    // both name and path match, and the loop stops once _mode holds nMax items. An
                    // nMax of 0, or any negative value other than -1, leaves _mode empty.
                    if (nMax == -1)
                    {
                        bool bDupName = false;

                        foreach (ProgramsItem pinned in pinnedList)
                        {
                            if (pinned.strName == recent.strName)
                            {
                                bDupName = true;
                                break;
                            }
                        }

                        if (!bDupName)
                            _mode.Add(recent);
                    }
                    else
                    {
                        if (_mode.Count >= nMax)
                            break;

                        bool bDup = false;

                        foreach (ProgramsItem pinned in pinnedList)
                        {
                            if (pinned.strName == recent.strName && pinned.strPath == recent.strPath)
                            {
                                bDup = true;
                                break;
                            }
                        }

                        if (!bDup)
                            _mode.Add(recent);
                    }
                }
            }
        }

        /// <summary>
        /// Background version, run by the first Get call. Registry reading, file checks and sorting
        /// happen on the task's thread into _mode_tmp. Only the final filtering and the changes to
        /// _mode run inside Dispatcher.Invoke on the application's dispatcher thread, and Invoke
        /// blocks the task until that delegate finishes.
        /// </summary>
        private static void GetDataFromReg(int nMax)
        {
            string regKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\" +
                            "{F4E57C4B-2036-45F0-A9AB-443BCFE33D9F}" + "\\Count";

            RegistryKey rk = MyRegistry.OpenSubKey(Registry.CurrentUser, regKeyPath);

            if (rk == null)
                return;

            Dictionary<string, bool> strLnk = new Dictionary<string, bool>();
            strLnk.Add("", false);

            String[] valueNames = MyRegistry.GetValueNames(rk);

            ObservableCollection<RecentProgramsItem> _mode_tmp = new ObservableCollection<RecentProgramsItem>();
            #region insert item
            // 获取打开过的应用程序并写入_mode_tmp
            foreach (String name in valueNames)
            {
                if (Path.GetExtension(name) == ".yax" || Path.GetExtension(name) == ".YAX")
                {
                    object objResult = rk.GetValue(name);
                    if (objResult == null) continue;
                    Byte[] RecentValue = objResult as byte[];
                    if (RecentValue.Length == 72)
                    {
                        String filename = GetStringFromRot13(name);
                        if (File.Exists(filename))
                        {
                            RecentProgramsItem item = new RecentProgramsItem
                            {
                                sRot13Path = name,
                                sTime = ToLastRunTime(RecentValue),
                                strPath = filename,
                                strName = Path.GetFileNameWithoutExtension(filename),
                                strIcon = ProgramsItem.GetIcon(filename, false),
                                bDir = false
                            };

                            String LinkPath = item.GetRealPathByLnk();

                            if (LinkPath != "")
                            {
                                if (strLnk.ContainsKey(LinkPath)) continue;
                                else strLnk.Add(LinkPath, true);
                            }
                            if (item.strName == "Desktop" && Path.GetExtension(item.strPath) == ".lnk") //没用的Desktop项.
                                continue;

                            _mode_tmp.Add(item);
                        }
                    }
                }
            }
            rk.Close();
            #endregion

            // Newest first, as in GetDataFromRegEx.
            _mode_tmp = new ObservableCollection<RecentProgramsItem>(_mode_tmp.OrderByDescending(item => item.sTime));

            // Obtained on the task thread, before the switch to the dispatcher.
            ObservableCollection<ProgramsItem> pinnedList = PinnedProgramMode.GetComparer();

            // 过滤掉之前已经位于常用软件列表中的项
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    // _mode is cleared on the dispatcher thread in case it already holds items,
                    // then refilled. bFinish is set only after the fill, at the end of this
                    // delegate.
                    _mode.Clear();
                    foreach (RecentProgramsItem recent in _mode_tmp)
                    {
                        // Same name-only or name-and-path rule and the same nMax cut as in
                        // GetDataFromRegEx.
                        if (nMax == -1)
                        {
                            bool bDupName = false;

                            foreach (ProgramsItem pinned in pinnedList)
                            {
                                if (pinned.strName == recent.strName)
                                {
                                    bDupName = true;
                                    break;
                                }
                            }

                            if (!bDupName)
                                _mode.Add(recent);
                        }
                        else
                        {
                            if (_mode.Count >= nMax)
                                break;

                            bool bDup = false;

                            foreach (ProgramsItem pinned in pinnedList)
                            {
                                if (pinned.strName == recent.strName && pinned.strPath == recent.strPath)
                                {
                                    bDup = true;
                                    break;
                                }
                            }
                            if (!bDup)
                                _mode.Add(recent);

                        }
                    }
                    bFinish = true;
                }
                ));
        }


        #endregion

        #region Common Method

        /// <summary>
        /// Rotates each ASCII letter by 13 places within its case and leaves every other character
        /// as it is, then expands a leading known-folder Guid. Example: 'C' (67) becomes 'P' (80),
        /// and 'p' (112) becomes 'c' (99). Applying the rotation twice gives the input back.
        /// </summary>
        private static String GetStringFromRot13(string strBuff)
        {
            char[] buff = strBuff.ToCharArray();

            int i = 0;

            for (i = 0; i < strBuff.Length; i++)
            {
                if ((buff[i] >= 'A') && (buff[i] <= 'M'))
                {
                    buff[i] = Convert.ToChar(Convert.ToInt16(buff[i]) + 13);
                    continue;
                }
                if ((buff[i] > 'M') && (buff[i] <= 'Z'))
                {
                    buff[i] = Convert.ToChar(Convert.ToInt16(buff[i]) - 13);
                    continue;
                }

                if ((buff[i] >= 'a') && (buff[i] <= 'm'))
                {
                    buff[i] = Convert.ToChar(Convert.ToInt16(buff[i]) + 13);
                    continue;
                }
                if ((buff[i] > 'm') && (buff[i] <= 'z'))
                {
                    buff[i] = Convert.ToChar(Convert.ToInt16(buff[i]) - 13);
                    continue;
                }

            }
            String strReBuff = new string(buff);

            // When the decoded text holds braces, everything from its start up to and including
            // the first '}' is taken as the Guid string. That string is resolved with
            // SHGetKnownFolderPath and replaced by the folder path wherever it occurs. Example:
            // "{G}\app.exe" becomes the folder path for G followed by "\app.exe".
            if ((strReBuff.Contains("{") && strReBuff.Contains("}")))
            {

                String strGUID = strReBuff.Substring(0, strReBuff.IndexOf("}") + 1);   //得到{}包含的区域

                // Get guid
                Guid folderId;
                int result = CLSIDFromString(strGUID, out folderId);

                // Get true path
                const UInt32 KnownFolder_Flag = 0x8000;

                string path;
                result = SHGetKnownFolderPath(folderId, KnownFolder_Flag, new IntPtr(0), out path);

                strReBuff = strReBuff.Replace(strGUID, path);
            }

            return strReBuff;

        }

        /// <summary>
        /// Reads bytes 60 to 67 as a little-endian 64-bit count. The bytes are written as hex from
        /// byte 67 down to byte 60, so byte 67 is the most significant, and the hex string is
        /// parsed to a long. DateTime.FromFileTime reads it as a Windows file time in
        /// 100-nanosecond units and returns local time. Example: bytes 60 to 67 = 01 02 00 00 00 00
        /// 00 00 give "0000000000000201", which is 513.
        /// </summary>
        private static DateTime ToLastRunTime(byte[] bytes)
        {
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 67; i >= 60; i--)
                {
                    strB.Append(bytes[i].ToString("X2"));
                }
                hexString = strB.ToString();
            }

            long ticks = Int64.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
            DateTime time = DateTime.FromFileTime(ticks);

            return time;
        }


        /// <summary>
        /// Serializes data with BinaryFormatter into a new MemoryStream and returns the stream's
        /// underlying array from GetBuffer.
        /// </summary>
        public static byte[] Serialize(object data)
        {
            BinaryFormatter ser = new BinaryFormatter();

            MemoryStream stream = new MemoryStream();
            ser.Serialize(stream, data);
            return stream.GetBuffer();

        }

        #endregion
    }
}
