/*
 * Sets TranslatI18N.CurrentLanguage to a language other than the current one twice and expects a
 * single change notice and the code stored as Language under the user's settings key.
 */
using System.Collections.Generic;
using Internationalization;
using Internationalization.Translator;
using Microsoft.Win32;
using Xunit;

namespace StartWin8.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void ANewLanguageIsAnnouncedOnceAndKept()
        {
            string before = TranslatI18N.CurrentLanguage;
            // Picks whichever of two codes differs from the current one, so the first set is a
            // real change.
            string other = before == "zh-cn" ? "de-de" : "zh-cn";
            List<string> announced = new List<string>();
            I18N.LanguageChangedHandler listener = code => announced.Add(code);
            TranslatI18N._languageChanged += listener;
            try
            {
                TranslatI18N.CurrentLanguage = other;
                TranslatI18N.CurrentLanguage = other;

                Assert.Equal(new[] { other }, announced);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Calteza\StartMenu\Settings"))
                {
                    Assert.Equal(other, key.GetValue("Language"));
                }
            }
            finally
            {
                TranslatI18N._languageChanged -= listener;
                // The listener is removed first so the restoring change is not recorded and the
                // static event is left as it was.
                TranslatI18N.CurrentLanguage = before;
            }
        }
    }
}
