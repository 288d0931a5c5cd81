/*
 * Parses command-line switches into a lookup whose keys ignore case, builds helper executable
 * paths from the program's directory, and loads or creates a per-user GUID in the registry, all
 * during static initialization. Static fields initialize in textual order, so _cml exists before
 * anything queries it and InitStatic sets the paths before UserGuid runs. The constructor installs
 * crash handlers that save the exception text, start the bug-report helper and exit. On a 32-bit
 * OS it hands off to the x86 executable instead.
 */
using ConfigureWraper;
using Internationalization.Translator;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.IO;

namespace StartWin8
{
    public partial class App : Application
    {
        /// <summary>
        /// Keys are upper-cased switch names and values keep their case, so only the key side of a
        /// lookup ignores case.
        /// </summary>
        private static Dictionary<string, string> _cml = cmlParse();

        /// <summary>
        /// arg must not be null, since ToUpper runs outside any try here, unlike in Cml.
        /// </summary>
        public static bool CmlContains(string arg)
        {
            return _cml.ContainsKey(arg.ToUpper());
        }

        /// <summary>
        /// Returns def when the key is absent or arg is null.
        /// </summary>
        public static string Cml(string arg, string def)
        {
            string val = def;
            try
            {
                // TryGetValue leaves val null on a miss, hence the reset; a null arg throws in
                // ToUpper and also ends as def.
                if (!_cml.TryGetValue(arg.ToUpper(), out val))
                {
                    val = def;
                }
            }
            catch (Exception e)
            {
                val = def;
            }
            return val;
        }

        /// <summary>
        /// Index 0, the executable path, is skipped. "Lang=de" becomes LANG -&gt; "de", a bare
        /// "-wow" becomes -WOW -&gt; "true", and "a=b=c" keeps only A -&gt; "b". A repeated key
        /// makes Add throw into the inner catch, so the first occurrence wins and later arguments
        /// are still read.
        /// </summary>
        private static Dictionary<string, string> cmlParse()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            try
            {
                string[] args = Environment.GetCommandLineArgs();
                for (int i = 1; i < args.Length; i++)
                {
                    try
                    {
                        string[] kv = args[i].Split(new char[] { '=' });
                        if (kv.Count() > 1)
                        {
                            ret.Add(kv[0].ToUpper(), kv[1]);
                        }
                        else
                        {
                            ret.Add(args[i].ToUpper(), "true");
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        private static string _rootDirectory;

        private static string _appLauncher;
        private static string _appBugreport;

        private static string _anotherApp;

        /// <summary>
        /// Exists only to run InitStatic at this point in the field order, ahead of _userId.
        /// </summary>
        private static bool _initStatic = InitStatic();
        private static Guid _userId = UserGuid();

        private static bool InitStatic()
        {
            _rootDirectory = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory + ".").ToString();
            _appLauncher = _rootDirectory + "\\Launcher.exe";
            _appBugreport = _rootDirectory + "\\BugReport.exe";
            System.Diagnostics.Trace.WriteLine(String.Format("RootDirectory: {0}", _rootDirectory), "OneStart");

            _anotherApp = _rootDirectory + "\\x86\\OneStart.exe";
            return true;
        }

        public App()
        {
            // Handlers go in first so failures later in startup are reported too.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(onUnhandledException);
            System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(onDispatcherUnhandledException);

            bool is32BitOS = !Environment.Is64BitOperatingSystem;
            string osBitness = "Win64";

            System.Diagnostics.Trace.WriteLine(String.Format("Running: {0}", osBitness), "OneStart");
            // On a 32-bit OS the x86 executable is started with "-WOW" and this process exits with
            // -1; a process that already got "-WOW" just logs and exits, so copies do not keep
            // starting each other.
            if (is32BitOS)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("OneStart: {0}", osBitness));
                if (!CmlContains("-WOW"))
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("OneStart: Try OneStart"));
                    System.Diagnostics.Process.Start(_anotherApp, "-WOW");
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("OneStart: Failed to start OneStart"));
                }
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// The keys are created first so OpenSubKey finds them. An absent value reads as "", which
        /// Guid.Parse rejects, so a new GUID is made and written back; if that write fails the new
        /// GUID is still returned, but the next run will create another.
        /// </summary>
        private static Guid UserGuid()
        {
            string uid = "";
            try
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calteza\\Public\\OneStartUser").Close();
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calteza\\StartMenu").Close();
                Microsoft.Win32.RegistryKey soft = Microsoft.Win32.Registry.CurrentUser.
                OpenSubKey("SOFTWARE\\Calteza\\Public\\OneStartUser");
                uid = (string)soft.GetValue("userid", "");
                soft.Close();
                return Guid.Parse(uid);
            }
            catch (Exception e)
            {
                e.ToString();
            }

            Guid ret = Guid.NewGuid();
            try
            {
                Microsoft.Win32.RegistryKey soft = Microsoft.Win32.Registry.CurrentUser.
                    OpenSubKey("SOFTWARE\\Calteza\\Public\\OneStartUser", true);
                soft.SetValue("userid", ret.ToString());
                soft.Close();
            }
            catch (Exception e)
            {
                e.ToString();
            }
            return ret;
        }

        private void onStartUp(object sender, StartupEventArgs e)
        {
        }

        /// <summary>
        /// Reports UI-thread exceptions: the text goes to a fixed temp file, replaced on each
        /// crash, and that path is passed with the current UI language as -l &lt;language&gt; -f
        /// "&lt;path&gt;". Failures while reporting are swallowed so Environment.Exit(-1) is still
        /// reached.
        /// </summary>
        private void onDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                string tempPathname = Path.GetTempPath() + "UnhandledException.OneStart.dmp";
                File.WriteAllText(tempPathname, e.Exception.ToString());
                HookInstance.HookExplorer.releaseHook();
                string args = String.Format("-l {0} -f \"{1}\"", TranslatI18N.CurrentLanguage, tempPathname);
                Process.Start(_appBugreport, args);
            }
            catch (System.Exception)
            { }
            Environment.Exit(-1);
        }

        /// <summary>
        /// Same steps for exceptions outside the dispatcher; ExceptionObject can be any object, so
        /// only its ToString is saved.
        /// </summary>
        private void onUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                string tempPathname = Path.GetTempPath() + "UnhandledException.OneStart.dmp";
                File.WriteAllText(tempPathname, e.ExceptionObject.ToString());
                HookInstance.HookExplorer.releaseHook();
                string args = String.Format("-l {0} -f \"{1}\"", TranslatI18N.CurrentLanguage, tempPathname);
                Process.Start(_appBugreport, args);
            }
            catch (System.Exception)
            { }
            Environment.Exit(-1);
        }

        private void onDeactivated(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("App onDeactivated", "OneStart");
        }

        private void onActivated(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("App onActivated", "OneStart");
        }
    }
}
