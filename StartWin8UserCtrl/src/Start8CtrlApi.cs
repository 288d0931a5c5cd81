using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Start8CtrlApi
{
    public enum ItemStatuses
    {
        Normal,
        Downloading,
        Installing,
    }

    /// <summary>
    /// The power actions of the shutdown button, done to Windows itself.
    /// </summary>
    public class PowerBtnClass
    {
        private const int WTS_CURRENT_SESSION = -1;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSDisconnectSession(IntPtr hServer, int sessionId, bool bWait);

        [DllImport("powrprof.dll", SetLastError = true)]
        private static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

        private static void Shutdown(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("shutdown.exe", arguments);
            info.CreateNoWindow = true;
            // CreateNoWindow takes effect only when UseShellExecute is false. The call does not
            // wait for shutdown.exe to exit.
            info.UseShellExecute = false;
            Process.Start(info);
        }

        /// <summary>
        /// Disconnecting the current session brings up the screen where another user signs in.
        /// </summary>
        public void SwitchWindowUser()
        {
            // IntPtr.Zero is the local server handle. With bWait false the call returns without
            // waiting for the disconnect, and its result is ignored.
            WTSDisconnectSession(IntPtr.Zero, WTS_CURRENT_SESSION, false);
        }

        public void LogOutWindow()
        {
            Shutdown("/l");
        }

        public void ShutDownWindow()
        {
            // /t 0 removes the default delay before shutting down. Reboot uses the same zero
            // delay.
            Shutdown("/s /t 0");
        }

        public void RebootWindow()
        {
            Shutdown("/r /t 0");
        }

        public void SleepWindow_shuimian()
        {
            // hibernate false suspends to sleep, and true in SleepWindow_xiumian hibernates. The
            // result is ignored, so a refused suspend gives no error.
            SetSuspendState(false, false, false);
        }

        public void SleepWindow_xiumian()
        {
            SetSuspendState(true, false, false);
        }
    }

    public class FuncClass
    {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// The executable of the installed program with that display name, taken from its uninstall
        /// entry's DisplayIcon without the icon index; "" when there is none.
        /// </summary>
        public static string CheckIfInstalledDefinedCalteZa(string displayName)
        {
            foreach (RegistryHive hive in new RegistryHive[] { RegistryHive.LocalMachine, RegistryHive.CurrentUser })
            {
                // The first hit wins: machine entries come before user entries, and within each,
                // the 64-bit view comes before the 32-bit one. On a 32-bit system both views read
                // the same keys.
                foreach (RegistryView view in new RegistryView[] { RegistryView.Registry64, RegistryView.Registry32 })
                {
                    try
                    {
                        // A failure in one hive or view, such as denied access, is logged, and the
                        // next one is tried.
                        using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
                        using (RegistryKey uninstall = root.OpenSubKey(UninstallKey))
                        {
                            string icon = uninstall == null ? null : findDisplayIcon(uninstall, displayName);
                            if (!string.IsNullOrEmpty(icon))
                                return withoutIconIndex(icon);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                }
            }
            return "";
        }

        private static string findDisplayIcon(RegistryKey uninstall, string displayName)
        {
            foreach (string name in uninstall.GetSubKeyNames())
            {
                using (RegistryKey entry = uninstall.OpenSubKey(name))
                {
                    // The match is exact and case-sensitive. A null displayName matches the first
                    // entry that has no DisplayName.
                    if (entry != null && (entry.GetValue("DisplayName") as string) == displayName)
                        return entry.GetValue("DisplayIcon") as string;
                }
            }
            return null;
        }

        /// <summary>
        /// "C:\app\app.exe",0 and C:\app\app.exe,0 both give C:\app\app.exe.
        /// </summary>
        private static string withoutIconIndex(string icon)
        {
            int comma = icon.LastIndexOf(',');
            int index;
            // Only a numeric suffix is cut, so "C:\a.exe,-101" gives C:\a.exe, but in C:\a,b\x.exe
            // the comma is kept. A comma at position 0 is never treated as a separator.
            if (comma > 0 && int.TryParse(icon.Substring(comma + 1), out index))
                icon = icon.Substring(0, comma);
            return icon.Trim().Trim('"');
        }
    }
}
