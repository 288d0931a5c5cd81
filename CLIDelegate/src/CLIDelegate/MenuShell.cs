/*
 * Shows Win32 popup menus at the mouse cursor and runs shell actions on files. TrackMenu builds a
 * menu from an array of captions and returns the 1-based position of the pick. PopMenuByType turns
 * that position into a command word for a callback, while PopVerbMenu maps it onto a shell verb
 * and launches it through ShellExecuteEx. Other methods run a shell verb found by its caption
 * through the Shell.Application object, open Control Panel items, look up the account picture and
 * list folder contents.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace CLIDelegate
{
    /// <summary>
    /// 托管类
    /// </summary>
    public class MenuShell
    {
        /// <summary>
        /// EnumFloder passes each entry's path with true for a directory; Flag crosses to native
        /// callers as a one-byte value.
        /// </summary>
        public delegate void DELEGATECALLBACKFUN(string Path, [MarshalAs(UnmanagedType.U1)] bool Flag);
        public delegate void DELEGAEMENUHIT(string ItemName);

        private const uint MF_STRING = 0x0;
        private const uint TPM_NONOTIFY = 0x80;
        private const uint TPM_RETURNCMD = 0x100;
        /// <summary>
        /// Makes ShellExecuteEx resolve the verb through the item's shortcut-menu handlers, so
        /// verbs such as properties work too.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 0xC;
        private const int SW_SHOWNORMAL = 1;
        private const uint SGUPP_CREATEPICTURESDIR = 0x80000000;

        /// <summary>
        /// Same order as the captions PopMenuByType passes: id 1 is delete, 2 pin, 3 unpin.
        /// </summary>
        private static readonly string[] MenuCommands = { "deletefromlist", "pintostartmenu", "unpintostartmenu" };
        /// <summary>
        /// Verbs and VerbTexts are parallel: the caption at index i runs the verb at index i.
        /// </summary>
        private static readonly string[] Verbs = { "open", "runas", "delete", "properties" };
        private static readonly string[] VerbTexts = { "Open", "Run as administrator", "Delete", "Properties" };

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Fields must keep the native struct's order; strings marshal as UTF-16 to match the
        /// Unicode ShellExecuteEx.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr CreatePopupMenu();
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool AppendMenu(IntPtr hMenu, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);
        [DllImport("user32.dll")]
        private static extern int TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, int nReserved, IntPtr hWnd, IntPtr prcRect);
        [DllImport("user32.dll")]
        private static extern bool DestroyMenu(IntPtr hMenu);
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string lpFileName);
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);
        [DllImport("shell32.dll", EntryPoint = "#261", CharSet = CharSet.Unicode)]
        private static extern int SHGetUserPicturePath(string pwszUserOrPicName, uint sguppFlags, StringBuilder pwszPicPath, int picPathLen);

        /// <summary>
        /// A popup menu at the cursor with an entry for each non-empty text; returns the 1-based
        /// position of the chosen text, 0 for none.
        /// </summary>
        private static int TrackMenu(int hwnd, string[] texts)
        {
            IntPtr menu = CreatePopupMenu();
            // An entry's id is its index plus one, so 0 can mean no choice; empty texts are
            // skipped but keep their id, e.g. {"Delete", null, "Unpin"} yields ids 1 and 3.
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                    AppendMenu(menu, MF_STRING, (UIntPtr)(uint)(i + 1), texts[i]);
            }
            POINT pt;
            GetCursorPos(out pt);
            // The owner window must be in the foreground, or the menu may not close when the user
            // clicks elsewhere.
            SetForegroundWindow((IntPtr)hwnd);
            // TPM_RETURNCMD returns the chosen id instead of posting a command message, and gives
            // 0 when the menu is dismissed.
            int id = TrackPopupMenu(menu, TPM_RETURNCMD | TPM_NONOTIFY, pt.X, pt.Y, 0, (IntPtr)hwnd, IntPtr.Zero);
            DestroyMenu(menu);
            return id;
        }

        private static bool ShellExecute(string path, string verb, string argument, int hwnd)
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            // cbSize must equal the marshaled size or the call fails.
            info.cbSize = Marshal.SizeOf(info);
            info.fMask = SEE_MASK_INVOKEIDLIST;
            info.hwnd = (IntPtr)hwnd;
            info.lpVerb = verb;
            info.lpFile = path;
            info.lpParameters = argument;
            info.nShow = SW_SHOWNORMAL;
            return ShellExecuteEx(ref info);
        }

        public static int PopMenuByType(string path, string deleteText, string pinText, string unpinText, int hwnd, DELEGAEMENUHIT hit)
        {
            // Picking the third entry calls hit("unpintostartmenu") and returns 3; an empty
            // caption hides its entry.
            int id = TrackMenu(hwnd, new string[] { deleteText, pinText, unpinText });
            if (id > 0 && hit != null)
                hit(MenuCommands[id - 1]);
            return id;
        }

        /// <summary>
        /// The file's main verbs in a popup menu; the chosen one runs on the file and is returned,
        /// null for none.
        /// </summary>
        private static string PopVerbMenu(string path, int hwnd, bool withDelete)
        {
            // Copied so that blanking the delete caption doesn't change the shared static array
            // for later calls.
            string[] texts = (string[])VerbTexts.Clone();
            if (!withDelete)
                texts[Array.IndexOf(Verbs, "delete")] = null;
            int id = TrackMenu(hwnd, texts);
            if (id == 0)
                return null;
            // The launch result is not checked; the verb is returned either way.
            ShellExecute(path, Verbs[id - 1], null, hwnd);
            return Verbs[id - 1];
        }

        public static void PopMenuEx(string path, int hwnd)
        {
            PopVerbMenu(path, hwnd, true);
        }

        public static void PopMenuExUnDelete(string path, int hwnd)
        {
            PopVerbMenu(path, hwnd, false);
        }

        public static void PopMenuExCallBack(string path, int hwnd, DELEGAEMENUHIT hit)
        {
            string verb = PopVerbMenu(path, hwnd, true);
            // The callback gets the verb string, e.g. "runas", only when something was chosen.
            if (verb != null && hit != null)
                hit(verb);
        }

        /// <summary>
        /// Type 9 gives the file of the current user's account picture; other types give "".
        /// </summary>
        public static string GetSystemIcon(string path, int type)
        {
            if (type != 9)
                return "";
            try
            {
                // Room for 260 UTF-16 characters; a nonzero result or any exception gives the
                // empty string.
                StringBuilder sb = new StringBuilder(260);
                if (SHGetUserPicturePath(null, SGUPP_CREATEPICTURESDIR, sb, sb.Capacity) == 0)
                    return sb.ToString();
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Runs the file's shell verb whose caption is the shell32.dll string with that id.
        /// </summary>
        public static bool DoMenuFun(string path, int id)
        {
            try
            {
                StringBuilder sb = new StringBuilder(256);
                // LoadString returns 0 when shell32.dll has no string with that id.
                if (LoadString(LoadLibrary("shell32.dll"), (uint)id, sb, sb.Capacity) == 0)
                    return false;
                // Ampersands mark accelerator keys in captions, so they are dropped on both sides:
                // "&Open" matches "Open".
                string caption = sb.ToString().Replace("&", "");
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
                // Finds the item through its parent folder, so path needs a directory part.
                dynamic item = shell.NameSpace(Path.GetDirectoryName(path)).ParseName(Path.GetFileName(path));
                foreach (dynamic verb in item.Verbs())
                {
                    // The first verb whose caption matches runs; any COM or lookup failure ends in
                    // false.
                    if (((string)verb.Name).Replace("&", "") == caption)
                    {
                        verb.DoIt();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static bool ShowProperty(string path)
        {
            // Window handle 0 runs the verb with no owner window.
            return ShellExecute(path, "properties", null, 0);
        }

        public static bool ExcuteControlPanelItem(string canonicalName)
        {
            // control.exe /name opens a Control Panel item by canonical name, e.g.
            // "Microsoft.System" gives the arguments "/name Microsoft.System".
            return ShellExecute("control.exe", "open", "/name " + canonicalName, 0);
        }

        public static bool ExcuteArgumentItem(string path, string argument)
        {
            return ShellExecute(path, "open", argument, 0);
        }

        /// <summary>
        /// Calls callback with each entry of the folder and whether it is a folder itself.
        /// </summary>
        public void EnumFloder(string path, DELEGATECALLBACKFUN callback)
        {
            // A missing folder produces no callbacks.
            if (!Directory.Exists(path))
                return;
            // Lists the files and subfolders of this level only, each combined with path;
            // Directory.Exists tells the folders apart.
            foreach (string entry in Directory.GetFileSystemEntries(path))
            {
                callback(entry, Directory.Exists(entry));
            }
        }
    }
}
