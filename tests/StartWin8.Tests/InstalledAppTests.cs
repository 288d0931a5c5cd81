/*
 * Creates a throwaway uninstall entry in the current user's registry, with an empty .exe in the
 * temp folder, and checks how FuncClass.CheckIfInstalledDefinedCalteZa and AppItem resolve a
 * display name against it. Each InstalledApp draws fresh GUIDs for its key, display name and file,
 * which makes a clash with real programs or other tests unlikely. Dispose deletes both the key and
 * the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Start8CtrlApi;
using Xunit;

namespace StartWin8.Tests
{
    /// <summary>
    /// An uninstall entry in the current user's registry, for a program that exists on disk.
    /// </summary>
    public sealed class InstalledApp : IDisposable
    {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// The key name and DisplayName are separate GUIDs, so the lookups under test have to match
        /// on DisplayName, not on the key.
        /// </summary>
        private readonly string _entry = Guid.NewGuid().ToString("N");
        public readonly string DisplayName = "Test App " + Guid.NewGuid().ToString("N");
        public readonly string Executable = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");

        public InstalledApp()
        {
            File.WriteAllText(Executable, "");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UninstallKey + _entry))
            {
                key.SetValue("DisplayName", DisplayName);
                // Stored quoted with an icon index, e.g. "C:\Temp\abc.exe",0; the lookup is
                // expected to return just the path.
                key.SetValue("DisplayIcon", "\"" + Executable + "\",0");
            }
        }

        public void Dispose()
        {
            // false means a missing key raises no exception, so Dispose still works if setup
            // stopped early.
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey + _entry, false);
            File.Delete(Executable);
        }
    }

    public class FuncClassTests
    {
        [Fact]
        public void AnInstalledProgramGivesItsExecutableWithoutTheIconIndex()
        {
            using (InstalledApp app = new InstalledApp())
            {
                Assert.Equal(app.Executable, FuncClass.CheckIfInstalledDefinedCalteZa(app.DisplayName));
                // A name with no entry is expected to give the empty string, not null.
                Assert.Equal("", FuncClass.CheckIfInstalledDefinedCalteZa(app.DisplayName + " missing"));
            }
        }
    }
}

namespace StartWin8.Tests
{
    public class AppItemTests
    {
        [Fact]
        public void AnInstalledAppGetsARunnerAndOneWithoutAnEntryNone()
        {
            using (InstalledApp app = new InstalledApp())
            {
                // With the fourth argument naming the installed entry a Runner is set; with no
                // matching entry it stays null.
                Assert.NotNull(new AppItem(app.DisplayName, "", "", app.DisplayName, "A").Runner);
                Assert.Null(new AppItem("Missing", "", "", app.DisplayName + " missing", "B").Runner);
            }
        }

        [Fact]
        public void ClickingAMissingAppAnnouncesTheDownloadStep()
        {
            string appId = Guid.NewGuid().ToString("N");
            // A fresh GUID in both the id and the name means no entry matches, so Excute takes the
            // download path.
            AppItem item = new AppItem("Missing", "", "", "Test App " + appId, appId);
            List<string> changed = new List<string>();
            ManualResetEventSlim failed = new ManualResetEventSlim(false);
            item.Loader.PropertyChanged += (sender, e) => { lock (changed) changed.Add(e.PropertyName); };
            // Both handlers are attached before Excute so neither the Step change nor the error
            // can be missed.
            item.Loader._errorOccured += failed.Set;
            try
            {
                item.Excute();

                Assert.True(failed.Wait(10000));
                lock (changed)
                {
                    Assert.Contains("Step", changed);
                }
            }
            finally
            {
                // Deletes any temp .exe whose name starts with the app id, which the download
                // attempt may leave behind.
                foreach (string file in Directory.GetFiles(Path.GetTempPath(), appId + "*.exe"))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
