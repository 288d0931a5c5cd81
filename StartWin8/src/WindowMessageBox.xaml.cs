/*
 * Shows a window bound to the shared configuration instance. showWindowActivated calls
 * resetSyscolors on that instance before showing and focusing the window. The close button closes
 * the window outright, unlike the settings window, which only hides.
 */
using System.Windows;
using System.Windows.Controls;

namespace StartWin8
{
    /// <summary>
    /// Interaction logic for WindowMessageBox.xaml
    /// </summary>
    public partial class WindowMessageBox : Window
    {
        public WindowMessageBox()
        {
            this.InitializeComponent();
            this.DataContext = ConfigureWraper.Configure.Instance;
        }

        private void onCloseClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void showWindowActivated()
        {
            ConfigureWraper.Configure.Instance.resetSyscolors();
            this.Show();
            this.Activate();
        }
    }
}
