using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using ZwTranslator;

namespace Internationalization
{
    public class I18N
    {
        public delegate void LanguageChangedHandler(string langcode);
    }
}

namespace Internationalization.Translator
{
    /// <summary>
    /// The user's language choice, kept beside the captions LanguageMode writes, and the texts of
    /// the loaded language dictionary.
    /// </summary>
    public static class TranslatI18N
    {
        /// <summary>
        /// Registry path under HKCU that holds the chosen language in its "Language" value.
        /// </summary>
        private const string SettingsKey = @"Software\Calteza\StartMenu\Settings";
        private const string DefaultLanguage = "en-us";

        public static event I18N.LanguageChangedHandler _languageChanged;
        public static event Action _actionUseDefault;

        private static string _currentLanguage;
        public static string CurrentLanguage
        {
            get
            {
                // Null means the registry has not been read yet. readLanguage never returns null,
                // so the registry is read at most once.
                if (_currentLanguage == null)
                {
                    _currentLanguage = readLanguage();
                }
                return _currentLanguage;
            }
            set
            {
                // Comparing through the getter makes the first set read the registry. Setting the
                // current code again does nothing: no save and no event, which the translator test
                // counts on.
                if (value == CurrentLanguage)
                    return;
                _currentLanguage = value;
                // The code is saved before listeners are told. A failed save only goes to the
                // console, and the language still changes in memory.
                saveLanguage(value);
                if (_languageChanged != null)
                {
                    _languageChanged(value);
                }
            }
        }

        /// <summary>
        /// A missing key, a missing or empty value, or any error gives "en-us", so the result is
        /// never null or empty.
        /// </summary>
        private static string readLanguage()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                {
                    string code = key == null ? null : key.GetValue("Language") as string;
                    if (!string.IsNullOrEmpty(code))
                        return code;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return DefaultLanguage;
        }

        private static void saveLanguage(string code)
        {
            try
            {
                // CreateSubKey creates the whole path when it is missing, so the first save also
                // works on a clean profile.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    key.SetValue("Language", code);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Raised by the settings window's Default button: each listener restores its own defaults.
        /// </summary>
        public static void UseDefault()
        {
            if (_actionUseDefault != null)
            {
                _actionUseDefault();
            }
        }

        public static string GetLanguageValue(string key, string def)
        {
            // Anything that is not a string, null included, falls back to def.
            string text = LanguageMode.LanguageDir[key] as string;
            return text == null ? def : text;
        }

        /// <summary>
        /// English and every language file in zw\language beside the executable.
        /// </summary>
        public static List<string> Languages
        {
            get
            {
                List<string> ret = new List<string>();
                // "en-us" is always first, even without a file. A file "en-us.xaml" is not listed
                // twice, but the match is case-sensitive. With de-de.xaml and en-us.xaml this
                // gives [en-us, de-de].
                ret.Add(DefaultLanguage);
                // Resolved from the executable's folder, not the current directory.
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zw", "language");
                if (Directory.Exists(dir))
                {
                    foreach (string file in Directory.GetFiles(dir, "*.xaml"))
                    {
                        string code = Path.GetFileNameWithoutExtension(file);
                        if (!ret.Contains(code))
                            ret.Add(code);
                    }
                }
                return ret;
            }
        }
    }
}
