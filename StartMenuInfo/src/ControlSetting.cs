using Microsoft.Win32;

namespace StartMenuInfo.StartPageShell
{
    /// <summary>
    /// Whether the start menu shows its pinned list and its recent list; both are shown until the
    /// user turns one off. Kept in the program's own StartMenu key.
    /// </summary>
    public class ControlSetting
    {
        private const string SettingKey = "Software\\Calteza\\StartMenu";
        private static ControlSetting _setting;

        public static ControlSetting Instance()
        {
            if (_setting == null)
            {
                _setting = new ControlSetting();
            }
            return _setting;
        }

        public bool IsPined
        {
            get { return ReadSwitch("IsPined"); }
            set { WriteSwitch("IsPined", value); }
        }

        public bool IsRecent
        {
            get { return ReadSwitch("IsRecent"); }
            set { WriteSwitch("IsRecent", value); }
        }

        /// <summary>
        /// Only a stored 0 turns a list off.
        /// </summary>
        private static bool ReadSwitch(string name)
        {
            RegistryKey key = MyRegistry.OpenSubKey(Registry.CurrentUser, SettingKey);
            if (key == null)
                return true;
            object obj = MyRegistry.GetValue(key, name);
            key.Close();
            return obj == null || obj.ToString() != "0";
        }

        private static void WriteSwitch(string name, bool value)
        {
            RegistryKey key = MyRegistry.CreateSubKey(Registry.CurrentUser, SettingKey);
            if (key == null)
                return;
            MyRegistry.SetValue(key, name, value ? 1 : 0, RegistryValueKind.DWord);
            key.Close();
        }
    }
}
