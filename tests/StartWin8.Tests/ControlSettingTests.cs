/*
 * Turns the recent list off through ControlSetting and expects every Instance() to read it back
 * off, pinned to stay on, and the user's registry to hold 0.
 */
using Microsoft.Win32;
using StartMenuInfo.StartPageShell;
using Xunit;

namespace StartWin8.Tests
{
    public class ControlSettingTests
    {
        [Fact]
        public void ATurnedOffListIsKeptInTheRegistryAndReadBack()
        {
            ControlSetting setting = ControlSetting.Instance();
            try
            {
                setting.IsRecent = false;

                Assert.False(ControlSetting.Instance().IsRecent);
                Assert.True(ControlSetting.Instance().IsPined);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Calteza\StartMenu"))
                {
                    Assert.Equal(0, key.GetValue("IsRecent"));
                }
            }
            finally
            {
                // Turned back on even when an assertion fails, so later runs start from the
                // default.
                setting.IsRecent = true;
            }
        }
    }
}
