namespace StartWin8
{
    using System;
    using System.Windows;
    using HookInstance;
    using Internationalization.Translator;
    using StartMenuInfo;
    using ZwTranslator;

    /// <summary>
    /// Starts the program: the language, the start menu and the settings window, and the hook on
    /// the taskbar's Start button. Closing it ends the program.
    /// </summary>
    public partial class MainWindow : Window
    {
        private WindowStartMenuStyleWin7 _startMenu;
        private WindowSettings _settings;

        public MainWindow()
        {
            InitializeComponent();
            // The language dictionary is merged first: the windows below look up its texts.
            LanguageMode.Instance().LanguageName = TranslatI18N.CurrentLanguage;
            AllProgramsMode.SetEmptyName(TranslatI18N.GetLanguageValue("ALLPROGRAMSEMPTY", "(Empty)"));

            _startMenu = new WindowStartMenuStyleWin7();
            _settings = new WindowSettings();
            HookExplorer.installHook(() => Dispatcher.BeginInvoke(new Action(toggleStartMenu)));
        }

        private void toggleStartMenu()
        {
            if (_startMenu.isVisiable())
            {
                _startMenu.restoreHide();
            }
            else
            {
                _startMenu.resetContentAndShow();
            }
        }

        private void onShowStartMenu(object sender, RoutedEventArgs e)
        {
            _startMenu.resetContentAndShow();
        }

        private void onShowSettings(object sender, RoutedEventArgs e)
        {
            _settings.showWindowActivated();
        }

        private void onClosed(object sender, EventArgs e)
        {
            HookExplorer.releaseHook();
            Application.Current.Shutdown();
        }
    }
}
