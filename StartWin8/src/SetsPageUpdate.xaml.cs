namespace StartWin8
{
    using System.Windows;
    using System.Windows.Controls;
    using ConfigureWraper;

    /// <summary>
    /// The update check; the page binds to the settings window's Configure.
    /// </summary>
    public partial class SetsPageUpdate : UserControl
    {
        public SetsPageUpdate()
        {
            InitializeComponent();
        }

        private void onCheckClicked(object sender, RoutedEventArgs e)
        {
            Configure.Instance.UpdateConfig.doCheckUpdate();
        }

        private void onDetailClicked(object sender, RoutedEventArgs e)
        {
            Configure.Instance.UpdateConfig.NaviDetailUrl();
        }
    }
}
