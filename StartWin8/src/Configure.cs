namespace ConfigureWraper
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using StartWin8;

    /// <summary>
    /// The state the windows bind to, one instance for the program.
    /// </summary>
    public class Configure : NotifyPropertyChangedBase
    {
        private static Configure _instance;

        /// <summary>
        /// Created on first use, which is on the UI thread, so Update belongs to its dispatcher.
        /// </summary>
        public static Configure Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Configure();
                }
                return _instance;
            }
        }

        private static bool _settingsChanged;

        /// <summary>
        /// Setting it true saves the settings.
        /// </summary>
        public static bool SettingsChanged
        {
            get { return _settingsChanged; }
            set
            {
                _settingsChanged = value;
                if (value)
                {
                    StartWin8.Properties.Settings.Default.Save();
                }
            }
        }

        private Configure()
        {
            this.SearchConfig = new ConfSearch();
            this.UpdateConfig = new Update();
        }

        public ConfSearch SearchConfig { get; private set; }

        public Update UpdateConfig { get; private set; }

        public event Action<string> SearchTextChanged;

        private string _searchText = "";
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (value == _searchText) return;
                _searchText = value;
                NotifyPropertyChanged("SearchText");
                if (SearchTextChanged != null)
                {
                    SearchTextChanged(value);
                }
            }
        }

        private bool _isShowJumpList;
        public bool IsShowJumpList
        {
            get { return _isShowJumpList; }
            set
            {
                if (value == _isShowJumpList) return;
                _isShowJumpList = value;
                NotifyPropertyChanged("IsShowJumpList");
            }
        }

        // The WPF values are held as object, so that the static settings members above stay usable
        // where WPF's imaging is not loaded.
        private object _userPicture;
        public BitmapSource UserPicture
        {
            get { return (BitmapSource)_userPicture; }
            set
            {
                _userPicture = value;
                NotifyPropertyChanged("UserPicture");
            }
        }

        private object _sysWindowBrush;
        public Brush SysWindowBrush
        {
            get { return (Brush)_sysWindowBrush; }
            private set
            {
                _sysWindowBrush = value;
                NotifyPropertyChanged("SysWindowBrush");
            }
        }

        /// <summary>
        /// Re-reads the system's window colour, which the windows' borders show.
        /// </summary>
        public void resetSyscolors()
        {
            this.SysWindowBrush = new SolidColorBrush(SystemColors.WindowColor);
        }
    }
}
