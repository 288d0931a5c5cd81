/*
 * Keeps a lazily created single instance holding a fixed list of item names, and resets the
 * special-item settings to their defaults. Creating the instance subscribes SetDefaultConfig to
 * TranslatI18N._actionUseDefault, so that event reaches it only after Instance has run once.
 * SetDefaultConfig deletes the stored Splist key, has each item in
 * SpecialProgramsMode.spe_mode_filter re-read its visible attribute, and then calls
 * _SetDefaultRefresh if one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace StartMenuInfo
{
    public class SpecialDefaultSetting
    {
        static SpecialDefaultSetting _mode;
        List<string> defaultSetting = new List<string>();
        private SpecialDefaultSetting()
        {
            if (this.defaultSetting == null)
            {
                defaultSetting = new List<string>();
            }
            else
            {
                defaultSetting.Clear();
            }
            defaultSetting.Add("USERNAME");
            defaultSetting.Add("DOCLIB");
            defaultSetting.Add("PICTURE");
            defaultSetting.Add("MUSICL");
            defaultSetting.Add("GAMES");
            defaultSetting.Add("COMPUTER");
            defaultSetting.Add("CONTROLPANEL");
            defaultSetting.Add("PRINTING");
            defaultSetting.Add("DEFAULTITEM");
            defaultSetting.Add("HELP");
            Internationalization.Translator.TranslatI18N._actionUseDefault += new Action(SetDefaultConfig);
        }
        public static SpecialDefaultSetting Instance()
        {
            if (_mode == null)
            {
                _mode = new SpecialDefaultSetting();
            }
            return _mode;
        }
        /// <summary>
        /// Exact, case-sensitive match against the ten names: "MUSICL" matches, but "Musicl" and
        /// "FAMLIY" do not.
        /// </summary>
        public bool Contains(string sName)
        {
            return defaultSetting.Contains(sName);
        }
        public static void SetDefaultConfig()
        {
            MyRegistry.DeleteSubKey(Registry.CurrentUser, "Software\\Calteza\\StartMenu\\Splist");
            foreach (var sp in SpecialProgramsMode.spe_mode_filter)
            {
                sp.ReadVisibleAttribute();
            }
            if (_SetDefaultRefresh != null)
            {
                _SetDefaultRefresh();
            }
        }
        public static Action _SetDefaultRefresh;
    }
}
