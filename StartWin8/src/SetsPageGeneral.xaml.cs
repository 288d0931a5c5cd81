namespace StartWin8
{
    using System.Windows;
    using System.Windows.Controls;
    using Internationalization.Translator;
    using StartMenuInfo.StartPageShell;
    using StartWin8UserCtrl;

    /// <summary>
    /// The language, the shutdown button's action, the pinned and recent lists, and the defaults.
    /// </summary>
    public partial class SetsPageGeneral : UserControl
    {
        public SetsPageGeneral()
        {
            InitializeComponent();
            _language.ItemsSource = TranslatI18N.Languages;
            _language.SelectedItem = TranslatI18N.CurrentLanguage;
            // The items stand in em_btn_func's order.
            _shutDownAction.SelectedIndex = (int)ShutDownBtn.GetLBtnFunc();
            _lists.DataContext = ControlSetting.Instance();
        }

        private void onLanguageSelected(object sender, SelectionChangedEventArgs e)
        {
            string language = _language.SelectedItem as string;
            if (language != null)
            {
                TranslatI18N.CurrentLanguage = language;
            }
        }

        private void onShutDownActionSelected(object sender, SelectionChangedEventArgs e)
        {
            ShutDownBtn.SetLBtnFunc((em_btn_func)_shutDownAction.SelectedIndex);
        }

        private void onDefaultClicked(object sender, RoutedEventArgs e)
        {
            TranslatI18N.UseDefault();
        }
    }
}
