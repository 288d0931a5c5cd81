/*
 * Shows a fixed list of downloadable apps and runs or installs one when its button is clicked. The
 * control binds to one shared AppItemList. A click calls AppItem.Excute, which starts the local
 * program if its file still exists and otherwise asks the item's DownloaderAndInstaller to
 * download it. The loader's events move Status through Downloading and Installing back to Normal,
 * and when the work finishes the item looks for the program again.
 */
namespace StartWin8
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;

    using Start8CtrlApi;
    using Internationalization;


    /// <summary>
    /// EvrovexApps.xaml 的交互逻辑
    /// </summary>
    public partial class EvrovexApps : UserControl
    {
        /// <summary>
        /// Fetches the shared list first, but ItemsSource can only be assigned after
        /// InitializeComponent, because _listApps exists only once the XAML is loaded.
        /// </summary>
        public EvrovexApps()
        {
            AppItemList list = AppItemList.getAppItemList();
            this.InitializeComponent();
            this._listApps.ItemsSource = list;
        }

        /// <summary>
        /// A generated list item's DataContext is its AppItem and the button inherits it, so the
        /// clicked item is found without an index; other senders are ignored.
        /// </summary>
        private void onDownloadClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderButton = sender as FrameworkElement;
            if (senderButton != null)
            {
                AppItem appItem = senderButton.DataContext as AppItem;
                if (appItem != null)
                {
                    appItem.Excute();
                }
            }
        }
    }

    public class AppItemList : System.Collections.ObjectModel.ObservableCollection<AppItem>
    {
        /// <summary>
        /// Built on first use; every later call of getAppItemList returns this same collection, so
        /// every control shares the same AppItem objects.
        /// </summary>
        static AppItemList _default = null;

        public void add(string name, string icon, string iconD, string localInfo, string appid)
        {
            Add(new AppItem(name, icon, iconD, localInfo, appid));
        }
        public static AppItemList getAppItemList()
        {
            if (_default == null)
            {
                _default = new AppItemList();
                _default.add("Cloud System Booster", "res/IconCSB.png", "res/IconCSBDowning.png", "Cloud System Booster", "CSB");
                _default.add("Evrovex Smart Defender", "res/IconASD.png", "res/IconASDDowning.png", "Evrovex Smart Defender", "ASD");
            }

            return _default;
        }
    }

    public class AppItem : NotifyPropertyChangedBase
    {
        private ItemStatuses _status;
        private string _name;
        private string LocalInfo { get; set; }

        /// <summary>
        /// Looks for a local program before wiring the loader, so an app that is already installed
        /// gets a Runner at once; from then on the four loader events drive Status.
        /// </summary>
        public AppItem(string name, string icon, string iconD, string localInfo, string appid)
        {
            this.Name = name;
            this.Icon = icon;
            this.IconD = iconD;

            this.LocalInfo = localInfo;
            MakeARuner(localInfo);

            this.Loader = new DownloaderAndInstaller(appid);
            this.Loader._workFinished += this.onInstallFinished;
            this.Loader._downloadBegin += this.onDownloadBegined;
            this.Loader._installBegin += this.onInstallBegined;
            this.Loader._errorOccured += this.onErrorOccured;
        }


        /// <summary>
        /// IsLocal, IsDownloading and IsInstalling are computed from _status, so the setter also
        /// raises change notices for them; setting the same value raises nothing.
        /// </summary>
        public ItemStatuses Status
        {
            get { return _status; }
            set
            {
                if (value == _status)
                    return;
                _status = value;
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("IsLocal");
                NotifyPropertyChanged("IsDownloading");
                NotifyPropertyChanged("IsInstalling");
            }
        }

        public string Icon { get; private set; }
        public string IconD { get; private set; }
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                    return;
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public bool IsLocal { get { return _status == ItemStatuses.Normal; } }
        public bool IsDownloading { get { return _status == ItemStatuses.Downloading; } }
        public bool IsInstalling { get { return _status == ItemStatuses.Installing; } }

        private LocalRuner _runner;
        public LocalRuner Runner 
        { 
            get { return _runner; }
            private set
            {
                if (value == _runner)
                    return;
                _runner = value;
                NotifyPropertyChanged("Runner");
            }
        }

        /// <summary>
        /// Clears Runner first, so a path that names no existing file leaves it null; returns
        /// whether a runner was made.
        /// </summary>
        private bool MakeARuner(string localInfo)
        {
            Runner = null;
            string urlLocal = FuncClass.CheckIfInstalledDefinedCalteZa(localInfo);
            if (System.IO.File.Exists(urlLocal))
            {
                Runner = new LocalRuner(urlLocal);
                
                return true;
            }

            return false;
        }


        private DownloaderAndInstaller _loader;

        public DownloaderAndInstaller Loader 
        {
            get { return _loader; }
            private set
            {
                if (value == _loader)
                    return;
                _loader = value;
                NotifyPropertyChanged("Loader");
            }
        }


        /// <summary>
        /// Runs the program only when Status is Normal and the runner's file is still present; a
        /// missing file drops the runner, and every other case ends in beginDownload, even during a
        /// download or install.
        /// </summary>
        public void Excute()
        {
            if (this.IsLocal)
            {
                if (this.Runner != null && Runner.isExisted())
                {
                    Runner.Run();
                    return;
                }
                else
                    Runner = null;
            }

            Loader.beginDownload();
        }

        #region -- event handlers --

        private void onDownloadBegined()
        {
            Status = ItemStatuses.Downloading;
        }
        private void onInstallBegined()
        {
            Status = ItemStatuses.Installing;
        }

        private void onErrorOccured()
        {
            Status = ItemStatuses.Normal;
        }
        /// <summary>
        /// Searches again before Status returns to Normal, so a click after a finished install runs
        /// the program instead of downloading it.
        /// </summary>
        private void onInstallFinished()
        {
            MakeARuner(LocalInfo);
            Status = ItemStatuses.Normal;
        }
        #endregion -- event handlers --
    }

    public class LocalRuner : NotifyPropertyChangedBase
    { 
        public LocalRuner(string url)
        {
            this.Url = url;
        }
        private string Url { get; set; }
        /// <summary>
        /// Any exception from Process.Start is swallowed and reported only as false.
        /// </summary>
        internal bool Run()
        {
            try
            {
                System.Diagnostics.Process.Start(this.Url);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checked at click time, so a program deleted after the item was built is noticed.
        /// </summary>
        public bool isExisted()
        {
            return System.IO.File.Exists(this.Url);
        }
    }
}
