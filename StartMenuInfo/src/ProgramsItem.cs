/*
 * Models one start menu entry for WPF binding: its name, icon, target path and visibility, with
 * change notification for the name and visibility. Visibility is stored per item name as a value
 * under a current-user registry key and read back with defaults taken from SpecialDefaultSetting.
 * The static GetIcon picks an icon by the kind of path and caches the results in a shared
 * dictionary, falling back to built-in images. Shell actions such as pinning, running as
 * administrator, properties and submenus first check that the path is an existing file, then pass
 * it to CLIDelegate.MenuShell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using IWshRuntimeLibrary;
using System.Drawing;
using System.Windows;
using Microsoft.Win32;
using System.ComponentModel;
using System.Security.Principal;
namespace StartMenuInfo
{
    /// <summary>
    /// Base type for menu entries; the virtual members (Excute, PopContextMenu, PopMenuExCallback,
    /// IsHaveJumplist, DeleteItemFromList) are the hooks subclasses replace, and the base versions
    /// are minimal defaults.
    /// </summary>
    public class ProgramsItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string m_strName;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged. The name
        /// is also the registry value name used by ReadVisibleAttribute and WriteVisibleAttribute,
        /// so changing it changes which stored setting the item reads and writes.
        /// </summary>
        public string strName
        {
            get
            {
                return m_strName;
            }
            set
            {
                if (m_strName == value)
                {
                    FirePropertyChanged("strName");
                    return;
                }
                m_strName = value;
                FirePropertyChanged("strName");
            }
        }

        /// <summary>
        /// This and the other auto-properties raise no PropertyChanged, so a bound view does not
        /// see later assignments to them.
        /// </summary>
        public BitmapSource strIcon { get; set; }

        public string strIconPath { get; set; }


        public string strPath { get; set; }

        public bool bDir { get; set; }

        public string ExeArgument { get; set; }
        public bool IsExtention { get; set; }
        public MenuType PopMenuType { get; set; }
        private string m_GroupName;
        /// <summary>
        /// Unlike strName, the setter stores the value without any notification.
        /// </summary>
        public string GroupName
        {
            get
            {
                return m_GroupName;
            }
            set
            {
                m_GroupName = value;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        // 是否在开始菜单可见
        private bool m_is_visible;
        /// <summary>
        /// Only a real change writes to the registry, and the field must be updated before
        /// WriteVisibleAttribute runs because that method serialises m_is_visible. The notification
        /// fires in both cases.
        /// </summary>
        public bool bVisible
        {
            get { return m_is_visible; }
            set
            {
                if (m_is_visible == value)
                {
                    FirePropertyChanged("bVisible");
                    return;
                }

                m_is_visible = value;
                WriteVisibleAttribute();

                FirePropertyChanged("bVisible");
            }
        }
        


        bool m_is_jp_open;
        /// <summary>
        /// Evaluated on every read through the virtual IsHaveJumplist with the current strPath; in
        /// the base class the answer is always false.
        /// </summary>
        public bool IsHaveJumplists
        {
            get
            {
                return IsHaveJumplist(strPath);
            }
        }

        public bool IsJumplistOpen
        {
            get
            {
                return m_is_jp_open;
            }
            // Opening passes the item path to IsHaveJumplist and closing passes an empty string,
            // so an override can react to the open or close before the flag is stored.
            set
            {
                if (value)
                {
                    IsHaveJumplist(strPath);
                }
                else
                {
                    IsHaveJumplist("");
                }
                m_is_jp_open = value;
            }
        }


        public virtual void PopContextMenu(int handle)
        {
        }

        /// <summary>
        /// Sets the field directly, so loading neither writes back to the registry nor raises
        /// PropertyChanged. The rules are: a stored "0" hides the item, any other stored value
        /// shows it, and a missing key or value falls back to whether SpecialDefaultSetting lists
        /// the name. For example, "1" means visible, "0" means hidden, and absent means visible
        /// only if listed.
        /// </summary>
        public void ReadVisibleAttribute()
        {
            m_is_visible = true;
            RegistryKey ckey = MyRegistry.OpenSubKey(global::Microsoft.Win32.Registry.CurrentUser, "Software\\Calteza\\StartMenu\\Splist");
            if (ckey == null)
            {
                SpecialDefaultSetting sd = SpecialDefaultSetting.Instance();
                if (!sd.Contains(strName))
                    m_is_visible = false;
                // Returns before Close because no key was opened.
                return;
            }

            object obj = MyRegistry.GetValue(ckey, strName);
            if (obj == null)
            {
                SpecialDefaultSetting sd = SpecialDefaultSetting.Instance();
                if (!sd.Contains(strName))
                    m_is_visible = false;
            }
            else if (obj.ToString() == "0")
            {
                m_is_visible = false;
            }

            ckey.Close();
        }

        public void WriteVisibleAttribute()
        {
            // Opens the key for writing and creates it if it is absent; if both attempts yield
            // null, nothing is saved.
            RegistryKey ckey = MyRegistry.OpenSubKey(global::Microsoft.Win32.Registry.CurrentUser, "Software\\Calteza\\StartMenu\\Splist", true);
            if (ckey == null)
            {
                ckey = MyRegistry.CreateSubKey(global::Microsoft.Win32.Registry.CurrentUser, "Software\\Calteza\\StartMenu\\Splist");
            }

            if (ckey == null) return;
            int value = m_is_visible ? 1 : 0;
            // The value is stored with the string kind, so the read side compares it against the
            // text "0".
            MyRegistry.SetValue(ckey, strName, value, RegistryValueKind.String);
            ckey.Close();
        }

        public static BitmapSource GetEmptyIcon()
        {
            // Not cached in icon_map, so each call builds a new frozen bitmap.
            return CreateBitmapSourceByLocalSourece(Res.EmptyDirectory);
        }

        //弹出开始菜单子菜单回调
        public virtual void PopMenuExCallback(int handle)
        {
            // Behaves the same as PopMenuEx but is virtual, so subclasses can change what the
            // callback shows.
            if (strPath != null)
                CLIDelegate.MenuShell.PopMenuEx(strPath, handle);
        }
        /// <summary>
        /// 弹出子菜单
        /// </summary>
        /// <param name="handle"></param>
        public void PopMenuEx(int handle)
        {
            if (strPath != null)
                CLIDelegate.MenuShell.PopMenuEx(strPath, handle);
        }

        /// <summary>
        /// 弹出上次删除的菜单
        /// </summary>
        public void PopMenuExUnDelete(int handle)
        {
            if (strPath != null)
                CLIDelegate.MenuShell.PopMenuExUnDelete(strPath, handle);
        }

        /// <summary>
        /// Returns false for a missing file, for an exception from Process.Start, or when
        /// Process.Start returns null because no new process was started.
        /// </summary>
        public virtual bool Excute()
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            try
            {
                Process ret = System.Diagnostics.Process.Start(strPath);
                return ret == null ? false : true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        public static string GetSystemIcon(string sPath, int nType)
        {
            return "";
        }

        public static BitmapSource GetUserIcon()
        {
            // Loads the returned path as an image file, not as an associated icon;
            // CreateUserIconSource falls back to the default exe icon if the file does not exist.
            string path = CLIDelegate.MenuShell.GetSystemIcon("", 9);
            return CreateUserIconSource(path);
        }

        
        //图标缓存
        public static Dictionary<string, BitmapSource> icon_map = new Dictionary<string, BitmapSource>();
        /// <summary>
        /// Guards icon_map for GetIcon; the private cached getters below are reached from GetIcon
        /// while this lock is held.
        /// </summary>
        private static Object sign = new Object();
        public static BitmapSource GetIcon(string fileName, bool bDir)
        {
            lock (sign)
            {
                try
                {
                    // The order matters: a directory flag wins over any name, and "imagepin" and
                    // "imageunpin" are fixed names that select built-in images before any
                    // extension is examined.
                    if (bDir)
                        return GetDefaultIconDir();

                    if (fileName == "imagepin")
                        return GetPinIcon();

                    if (fileName == "imageunpin")
                        return GetUnPinIcon();

                    string ext = System.IO.Path.GetExtension(fileName);
                    // A shortcut is resolved to its target, so "C:\\x\\App.lnk" pointing at
                    // "C:\\Apps\\a.exe" is cached and drawn under the exe path. A missing .lnk or
                    // .exe, or a missing target, gets the default exe icon.
                    if (ext == ".lnk" || ext == ".exe")
                    {
                        IWshShortcut shortcut = null;
                        WshShell shell = new WshShell();
                        string path;
                        if (System.IO.File.Exists(fileName))
                        {
                            if (System.IO.Path.GetExtension(fileName) == ".lnk")
                            {
                                shortcut = shell.CreateShortcut(fileName) as IWshShortcut;
                                path = shortcut.TargetPath.ToString();
                                // An empty TargetPath makes the shortcut file itself the icon
                                // source.
                                if (path.Length == 0)
                                    path = fileName;
                            }
                            else
                            {
                                path = fileName;
                            }


                            if (System.IO.File.Exists(path))
                                return GetExeIcon(path);
                        }

                        return GetDefaultIconExe();
                    }
                    else if (ext == ".settingcontent-ms")
                    {
                        return GetMSIcon();
                    }
                    else
                    {
                        // Other existing files share one cached icon per extension; nonexistent
                        // ones get the default exe icon.
                        if (System.IO.File.Exists(fileName))
                            return GetExtentionIcon(fileName);
                        return GetDefaultIconExe();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while resolving the shortcut or extracting the icon falls back
                    // to the default exe image instead of propagating.
                    ex.ToString();
                    return GetDefaultIconExe();
                }
            }
        }

        // 访问微软系统项】
        private static BitmapSource GetMSIcon()
        {
            // Each of the built-in images is created once, then served from icon_map under its
            // fixed key.
            if (icon_map.ContainsKey("_controlpane"))
                return icon_map["_controlpane"];
            BitmapSource tmpsource = CreateBitmapSourceByLocalSourece(Res.ControlPanel);
            icon_map["_controlpane"] = tmpsource;
            return tmpsource;
        }

        //默认文件夹图标
        private static BitmapSource GetDefaultIconDir()
        {
            if (icon_map.ContainsKey("_direcotry"))
                return icon_map["_direcotry"];
            BitmapSource tmpsource = CreateBitmapSourceByLocalSourece(Res.DefaultDirectory);
            icon_map["_direcotry"] = tmpsource;
            return tmpsource;
        }


        //默认可执行文件图标
        private static BitmapSource GetDefaultIconExe()
        {
            if (icon_map.ContainsKey("_defalutexe"))
                return icon_map["_defalutexe"];
            BitmapSource tmpsource = CreateBitmapSourceByLocalSourece(Res.DefautExeIcon);
            icon_map["_defalutexe"] = tmpsource;
            return tmpsource;
        }

        //固定图标
        private static BitmapSource GetPinIcon()
        {
            if (icon_map.ContainsKey("imagepin"))
                return icon_map["imagepin"];

            BitmapSource tmpsource = CreateBitmapSourceByLocalSourece(Res.PinIcon);
            icon_map["imagepin"] = tmpsource;
            return tmpsource;
        }

        //取消固定图标
        private static BitmapSource GetUnPinIcon()
        {
            if (icon_map.ContainsKey("imageunpin"))
                return icon_map["imageunpin"];

            BitmapSource tmpsource = CreateBitmapSourceByLocalSourece(Res.UnpinIcon);
            icon_map["imageunpin"] = tmpsource;
            return tmpsource;
        }
        private static BitmapSource GetExeIcon(String fileName)
        {
            // Keyed by the full path, so each distinct executable gets its own icon.
            if (icon_map.ContainsKey(fileName))
                return icon_map[fileName];
            BitmapSource tmpsource = CreateBitmapSourceByPath(fileName);
            icon_map[fileName] = tmpsource;

            return tmpsource;
        }

        private static BitmapSource GetExtentionIcon(String fileName)
        {
            // Keyed by extension only: after "a.txt" is cached, "b.txt" receives the same ".txt"
            // icon even if its associated icon differs.
            String extention = System.IO.Path.GetExtension(fileName);
            if (icon_map.ContainsKey(extention))
                return icon_map[extention];

            BitmapSource tmpsource = CreateBitmapSourceByPath(fileName);
            icon_map[extention] = tmpsource;
            return tmpsource;
        }
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The GDI bitmap is deleted once the BitmapSource has copied it.
        /// </summary>
        private static BitmapSource CreateBitmapSourceByLocalSourece(System.Drawing.Bitmap bmp)
        {
            // GetHbitmap creates a new GDI bitmap on each call, which is why the handle is deleted
            // below.
            IntPtr hBitmap = bmp.GetHbitmap();

            BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            // Freezing makes the bitmap immutable and usable from threads other than the one that
            // created it, which the shared cache needs.
            bs.Freeze();
            return bs;
        }

        private static BitmapSource CreateUserIconSource(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return GetDefaultIconExe();
            // The bytes are read in full up front, so the file is not held open while the image
            // decodes from memory.
            MemoryStream ms = new MemoryStream();
            byte[] bytes = System.IO.File.ReadAllBytes(fileName);
            ms.Write(bytes, 0, bytes.Length);
            ms.Position = 0;
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = ms;
            img.EndInit();
            img.Freeze();
            return img;
        }

        private static BitmapSource CreateBitmapSourceByPath(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return GetDefaultIconExe();
            }
            System.Windows.Media.Imaging.BitmapSource source;
            // Forward slashes are turned into backslashes before extraction, e.g. "C:/Apps/a.exe"
            // becomes "C:\\Apps\\a.exe".
            Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName.Replace('/', '\\'));
            source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle,System.Windows.Int32Rect.Empty,System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // The icon handle can be released here because CreateBitmapSourceFromHIcon has already
            // produced its own bitmap.
            icon.Dispose();
            source.Freeze();
            return source;
        }


        /// <summary>
        /// Static form of Excute that works on any path, with the same false results.
        /// </summary>
        public static bool OpenProcess(string strPath)
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            try
            {
                Process ret = System.Diagnostics.Process.Start(strPath);
                return ret == null ? false : true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        public bool LockToTaskBar()
        {
            // This and the following shell actions return false for anything that is not an
            // existing file, folders included, and otherwise return what DoMenuFun reports for
            // their command code.
            if (!System.IO.File.Exists(strPath))
                return false;
            return CLIDelegate.MenuShell.DoMenuFun(strPath, 0x150A);
        }

        public bool AppendToStartMenu()
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            return CLIDelegate.MenuShell.DoMenuFun(strPath, 0x1505);
        }

        public bool UnLockFromStartMenu()
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            return CLIDelegate.MenuShell.DoMenuFun(strPath, 0x1506);
        }

        public bool OpenItem()
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            return CLIDelegate.MenuShell.DoMenuFun(strPath, 0x2130);
        }

        public bool RunAsAdministrator()
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            return CLIDelegate.MenuShell.DoMenuFun(strPath, 0x2139);
        }

        // 从列表中删除项菜单操作
        public virtual bool DeleteItemFromList()
        {
            // The base version removes nothing and reports success.
            return true;
        }

        public virtual bool IsHaveJumplist(string str)
        {
            return false;
        }
        /// <summary>
        /// The parameter hides the strPath property, so the path passed in is checked and shown,
        /// not this item's own path.
        /// </summary>
        public bool ShowProperty(string strPath)
        {
            if (!System.IO.File.Exists(strPath))
                return false;
            return CLIDelegate.MenuShell.ShowProperty(strPath);
        }
    }
}
