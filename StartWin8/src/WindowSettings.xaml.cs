/*
 * Provides a settings window bound to the shared configuration instance, with a tab list filled
 * from SetsPageItemList after construction. The window is reused rather than recreated: OK,
 * Cancel, its close button and a user close all hide it. showWindowActivated makes it visible
 * again and brings it forward, falling back to a native activation call when WPF's Activate fails.
 * A key handler swallows Tab presses.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace StartWin8
{
    /// <summary>
    /// Interaction logic for WindowSettings.xaml
    /// </summary>
    public partial class WindowSettings : Window
    {

        public WindowSettings()
        {
            InitializeComponent(); 

            // The binding and the item list are set in a queued dispatcher call, so they run after
            // the constructor has returned rather than during it.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.DataContext = ConfigureWraper.Configure.Instance;
                this._listviewTabSwitcher.ItemsSource = SetsPageItemList.getList();
            }));
        }

        private void doClose()
        {
            this.Close();
        }

        public void showWindowActivated()
        {
            this.Visibility = System.Windows.Visibility.Visible;

            // Activate returns false when the window could not become the foreground window. The
            // native retry is queued so that it runs after the current dispatcher work.
            if (this.Activate() == false)
            {
                this.Focus();
                Trace.WriteLine("OneStart: Sets Activate Failed");

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    var windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    if (DllImports.ActivateWindow(windowHandle) == false)
                    {
                        Trace.WriteLine($"OneStart: Sets Activate Failed...");
                    }
                }));
            }
        }

        private void onCloseClicked(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// A user's close (Alt+F4) hides the window like its Close button; Application.Shutdown
        /// ignores the cancel, so the program still ends.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Visibility = System.Windows.Visibility.Hidden;
            base.OnClosing(e);
        }

        private void onOkClicked(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void onCancelClicked(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        private void onBackgroundMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void onLikeClicked(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.calteza.com/api/onestart/goaction.php?action=like");
        }

        #region filtOutTab
        private void onGlobalFiltKey(object sender, KeyEventArgs e)
        {
            // Marking Tab as handled stops it from moving focus between the window's controls.
            if (e.Key == Key.Tab)
                e.Handled = true;
        }
        #endregion
    }
}
