/*
 * Keeps one shared WPF resource dictionary of translated strings in step with the current
 * TranslatI18N language. The singleton first points the dictionary at a language file beside the
 * application, or at the packaged English file, and subscribes to language changes. On each new
 * language code it reloads the dictionary, merges it into the application resources if it is not
 * there yet, raises the refresh event, and writes two pin and unpin strings to the current user's
 * registry. Changes are tracked only once Instance() has been called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Internationalization.Translator;
using Microsoft.Win32;

namespace ZwTranslator
{
    public class LanguageMode
    {
        #region 单例模式
        private static LanguageMode LMode = null;
        /// <summary>
        /// A non-English language without a file on disk falls back to the packaged English file.
        /// The dictionary is not merged into application resources here; only ChangeLanguage adds
        /// it. The constructor does not set m_languagename, so the first change event always
        /// reloads.
        /// </summary>
        private LanguageMode()
        {
            try
            {
                if (TranslatI18N.CurrentLanguage != "en-us")
                {
                    string strPath = GetLanguagePath(TranslatI18N.CurrentLanguage);
                    if (File.Exists(strPath))
                    {
                        LanguageDir.Source = new Uri(strPath, UriKind.RelativeOrAbsolute);
                    }
                    else
                    {
                        LanguageDir.Source = new Uri("/ZwTranslator;component/zw/language/en-us.xaml", UriKind.RelativeOrAbsolute);
                    }
                }
                else
                {
                    LanguageDir.Source = new Uri("/ZwTranslator;component/zw/language/en-us.xaml", UriKind.RelativeOrAbsolute);
                }
                TranslatI18N._languageChanged += new Internationalization.I18N.LanguageChangedHandler(OnLanguageChangedFun);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// Creates the object on the first call and returns that same object on every later call.
        /// </summary>
        public static LanguageMode Instance()
        {
            try
            {
                if (LMode == null)
                {
                    LMode = new LanguageMode();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return LMode;
        }
        #endregion

        /// <summary>
        /// ChangeLanguage finds this object among the merged dictionaries by reference. Replacing
        /// it with a new instance would make that search miss and merge a second copy.
        /// </summary>
        public static ResourceDictionary LanguageDir = new ResourceDictionary();
 
        private Action refreshTranslater;
        /// <summary>
        /// Add and remove read the current delegate and build the combined or reduced one. They
        /// retry when CompareExchange shows another thread changed the field in between, so no
        /// concurrent subscription is lost.
        /// </summary>
        public event Action _RefreshTranslater
        {
            add
            {
                Action oldEventHandler, newEventHandler;
                do
                {
                    oldEventHandler = this.refreshTranslater;
                    newEventHandler = (Action)Delegate.Combine(oldEventHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.refreshTranslater, newEventHandler, oldEventHandler) != oldEventHandler);
            }
            remove
            {
                Action oldEventHandler, newEventHandler;
                do
                {
                    oldEventHandler = this.refreshTranslater;
                    newEventHandler = (Action)Delegate.Remove(oldEventHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.refreshTranslater, newEventHandler, oldEventHandler) != oldEventHandler);
            }
        }
        /// <summary>
        /// CreateSubKey opens the key or creates it if it is absent. The values come from the
        /// dictionary indexer, so they reflect the file loaded last.
        /// </summary>
        private void WriteComTranslateText()
        {
            try
            {
                RegistryKey currentuser = Registry.CurrentUser;
                using (RegistryKey rk = currentuser.CreateSubKey(@"Software\Calteza\StartMenu\Settings"))
                {
                    rk.SetValue("TDel", LanguageDir["UNPINTOSTARTMENU"]);
                    rk.SetValue("TAdd", LanguageDir["PINTOSTARTMENU"]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void OnLanguageChangedFun(string langcode)
        {
            LanguageName = langcode;
        }

        private string m_languagename;
        public string LanguageName
        {
            get
            {
                return m_languagename;
            }
            set
            {
                // A repeated notification for the same code does nothing: no reload and no
                // registry write.
                if (m_languagename == value)
                    return;
                m_languagename = value;
                // The reload must run before the registry write, or the registry would get the old
                // strings.
                ChangeLanguage(m_languagename);
                WriteComTranslateText();
            }
        }

        /// <summary>
        /// English maps to the packaged component URI. Any other name, such as "fr-fr", maps to a
        /// file path ending in \zw\language\fr-fr.xaml under a folder taken from the application
        /// base directory.
        /// </summary>
        private string GetLanguagePath(string strName)
        {
            if (strName == "en-us")
                return "/ZwTranslator;component/zw/language/en-us.xaml";

            string strPath = System.IO.Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory + ".").ToString();
            return strPath + "\\zw\\language\\" + strName + ".xaml";
        }

        private void ChangeLanguage(string strName)
        {
            string strPath = GetLanguagePath(strName);
            // As at start, a language without a file on disk falls back to English.
            if (strName != "en-us" && !File.Exists(strPath))
            {
                strPath = GetLanguagePath("en-us");
            }
            bool is_here = false;
            try
            {
                // If the dictionary is already merged, setting Source reloads it in place.
                // Otherwise it is loaded and then added.
                foreach (ResourceDictionary dictLang in Application.Current.Resources.MergedDictionaries)
                {
                    if (LanguageDir == dictLang)
                    {
                        LanguageDir.Source = new Uri(strPath, UriKind.RelativeOrAbsolute);
                        is_here = true;
                        break;
                    }
                }
                if (!is_here)
                {
                    LanguageDir.Source = new Uri(strPath, UriKind.RelativeOrAbsolute);
                    Application.Current.Resources.MergedDictionaries.Add(LanguageDir);
                }

                // Subscribers run after the reload, so they read the new strings. An exception
                // from any subscriber is caught and written to the console.
                if (refreshTranslater != null)
                {
                    refreshTranslater();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
