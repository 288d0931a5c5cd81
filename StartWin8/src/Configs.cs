/*
 * Two view models for data binding. DownloaderAndInstaller downloads an app's installer by id into
 * a temp file with WebClient and reports percent, speed and byte counts. It then runs the file and
 * waits for it to exit, moving Step from Ready through Downloading, ReadyToInstall and Installing
 * back to None, and raising events when download or install starts, when work finishes and on
 * errors. ConfSearch exposes the search filter as one flag value plus a boolean per flag, keeps
 * the filter and the internet-search switch in the application settings, and derives a note text
 * from the current searching step.
 */
namespace StartWin8
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Windows;
    using WindowsSearch;
    using ConfigureWraper;

    /// <summary>
    /// Deriving from DependencyObject gives access to a Dispatcher, which the installer exit
    /// handler uses to run its final step on the thread that created this object.
    /// </summary>
    public class DownloaderAndInstaller : DependencyObject, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性被改变
        /// </summary>
        /// <param name="propertyName">需要通知属性的名称</param>
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        string _appId;
        int _percent;
        long _speed;
        long _receivedBytes;
        long _totalBytes;
        DISteps _step;
        DateTime _lastUpdate;
        /// <summary>
        /// Setting the id through the property also fixes the temp file path for this instance.
        /// </summary>
        public DownloaderAndInstaller(string appid)
        {
            AppId = appid;
        }

        string AppId
        {
            get
            {
                return _appId;
            }
            set
            {
                // An unchanged id keeps the old TempFile. A new id builds a name from the temp
                // folder, the id and a timestamp down to the second, ending in .exe so
                // Process.Start can run it.
                if (value == _appId) return;
                _appId = value;
                TempFile = string.Format("{0}/{1}{2}.exe",
                    Path.GetTempPath(), _appId, DateTime.Now.ToString("-yyyyMMddHHmmss"));

            }

        }
        string TempFile
        {
            get;
            set;
        }
        public int Percent
        {
            get
            {
                return _percent;
            }
            private set
            {
                if (value == _percent) return;
                _percent = value;
                NotifyPropertyChanged("Percent");
            }
        }
        public long Speed
        {
            get
            {
                return _speed;
            }
            private set
            {
                if (value == _speed) return;
                // The tip text is built from speed and byte counts, so each of those setters also
                // announces TipDownloadingInfo.
                _speed = value;
                NotifyPropertyChanged("Speed");
                NotifyPropertyChanged("TipDownloadingInfo");
            }
        }
        public long ReceivedBytes
        {
            get
            {
                return _receivedBytes;
            }
            private set
            {
                if (value == _receivedBytes) return;
                _receivedBytes = value;
                NotifyPropertyChanged("ReceivedBytes");
                NotifyPropertyChanged("TipDownloadingInfo");
            }
        }

        public long TotalBytes
        {
            get
            {
                return _totalBytes;
            }
            private set
            {
                if (value == _totalBytes) return;
                _totalBytes = value;
                NotifyPropertyChanged("TotalBytes");
                NotifyPropertyChanged("TipDownloadingInfo");
            }
        }
        /// <summary>
        /// Scales a byte rate by steps of 1024 and shows two decimals: 800 gives "800b/s", 1536
        /// gives 1.5 and "1.50Kb/s", and 3145728 gives 3072 and then "3.00Mb/s". Megabytes is the
        /// largest unit, so larger rates stay in Mb.
        /// </summary>
        static string longPerSecond(long v)
        {
            if (v < 1024)
            {
                return string.Format("{0}b/s", v);
            }
            double v1 = v / 1024.0;
            if (v1 < 1024.0)
            {
                return string.Format("{0:0.00}Kb/s", v1);
            }
            double v2 = v1 / 1024.0;
            return string.Format("{0:0.00}Mb/s", v2);
        }
        /// <summary>
        /// Same scaling without the per-second suffix, for example 2621440 gives 2560 and then
        /// "2.50Mb".
        /// </summary>
        static string longToSizeString(long v)
        {
            if (v < 1024)
            {
                return string.Format("{0}b", v);
            }
            double v1 = v / 1024.0;
            if (v1 < 1024.0)
            {
                return string.Format("{0:0.00}Kb", v1);
            }
            double v2 = v1 / 1024.0;
            return string.Format("{0:0.00}Mb", v2);
        }
        /// <summary>
        /// No setter announces ShowSpeed, ShowTotalBytes or ShowReceivedBytes by name; only
        /// TipDownloadingInfo is announced when their sources change.
        /// </summary>
        public string ShowSpeed
        {
            get
            {
                return longPerSecond(_speed);    
            }
        }
        public string ShowTotalBytes
        {
            get
            {
                return longToSizeString(_totalBytes);
            }
        }

        public string ShowReceivedBytes
        {
            get
            {
                return longToSizeString(_receivedBytes);
            }
        }

        public string TipDownloadingInfo
        {
            get
            {
                // The translated template receives speed, received size and total size as
                // placeholders 0, 1 and 2.
                return string.Format(
                    Internationalization.Translator.TranslatI18N.GetLanguageValue("tr.EvrovexApp.FormatDowndingInfo", "Download Speed: {0}\r\n"
                    + "Received File Size: {1}\r\n"
                    + "Total File Size: {2}"),
                    longPerSecond(_speed),
                    longToSizeString(_receivedBytes),
                    longToSizeString(_totalBytes));
            }
        }
        public DISteps Step
        {
            get
            {
                return _step;
            }
            private set
            {
                if (value == _step) return;
                _step = value;
                NotifyPropertyChanged("Step");
            }
        }

        /// <summary>
        /// Runs only from Ready, so calls made while a download or install is under way do nothing.
        /// _downloadBegin listeners run before Step becomes Downloading.
        /// </summary>
        internal void beginDownload()
        {
            if (Step != DISteps.Ready) return;
            if (_downloadBegin != null)
            {
                _downloadBegin();
            }
            Step = DISteps.Downloading;

            WebClient web = new WebClient();
            Uri url = new Uri(string.Format("https://www.appstore.example/api/onestart/apps.php?AppID={0}", _appId));

            // Both handlers are attached before the download starts, so the first progress and
            // completion events reach them.
            web.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompleteCallback);
            web.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);
            try
            {
                web.DownloadFileAsync(url, TempFile);
            }
            catch (Exception e)
            {
                // If the download cannot start, the error event fires, Step falls back to None,
                // and the client is detached from its handlers and disposed.
                Error();
                Step = DISteps.None;
                web.DownloadFileCompleted -= new AsyncCompletedEventHandler(DownloadCompleteCallback);
                web.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(DownloadProgressCallback);
                web.Dispose();
            }
            // This is the baseline for the first speed sample: the progress handler measures
            // elapsed time from _lastUpdate and new bytes against ReceivedBytes, and both are
            // reset here.
            _lastUpdate = DateTime.Now;
            TotalBytes = 0;
            ReceivedBytes = 0;
        }

        /// <summary>
        /// The client is finished with either way, so it is disposed before the outcome is checked.
        /// </summary>
        void DownloadCompleteCallback(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // A cancelled or failed download raises the error event and resets Step and Percent,
            // so the item is idle again.
            if (e.Cancelled || e.Error != null)
            {
                Error();
                Step = DISteps.None;
                Percent = 0;
                return;
            }
            // beginInstall checks for ReadyToInstall, so Step must be set before the call.
            Step = DISteps.ReadyToInstall;
            Percent = 100;
            beginInstall();
        }
        void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            // Percent follows every progress event; the other figures are sampled less often.
            Percent = e.ProgressPercentage;
            DateTime cur = DateTime.Now;
            TimeSpan distance = cur - _lastUpdate;
            // Speed and byte counts update at most once per second, which smooths the shown rate
            // and limits change notifications.
            if (distance.TotalSeconds < 1) return;

            // Bytes since the last sample divided by elapsed seconds: 524288 new bytes over 2
            // seconds gives 262144, shown as "256.00Kb/s".
            long sp = e.BytesReceived - ReceivedBytes;
            Speed = (long)(sp / distance.TotalSeconds);
            ReceivedBytes = e.BytesReceived;
            _lastUpdate = cur;
            TotalBytes = e.TotalBytesToReceive;

        }

        /// <summary>
        /// Runs the downloaded file as a separate process and arranges to hear when it exits.
        /// _installBegin listeners run before Step changes.
        /// </summary>
        void beginInstall()
        {
            if (Step != DISteps.ReadyToInstall) return;
            if (_installBegin != null)
            {
                _installBegin();
            }
            // Passing through None raises a Step notification for None before the one for
            // Installing.
            Step = DISteps.None;
            Step = DISteps.Installing;
            Process pro;
            try
            {
                pro = Process.Start(TempFile);
            }
            catch (Exception)
            {
                // Declining the elevation prompt, or an installer that cannot start, returns the
                // item to idle.
                Error();
                Step = DISteps.None;
                return;
            }
            // Exited is raised only when EnableRaisingEvents is true.
            pro.EnableRaisingEvents = true;
            pro.Exited += new EventHandler(InstallExitEventHandler);
        }

        /// <summary>
        /// Process.Exited arrives on a worker thread, so after disposing the process and pausing
        /// half a second, the finish event and the Step change are sent to this object's
        /// Dispatcher.
        /// </summary>
        void InstallExitEventHandler(object sender, EventArgs e)
        {
            ((Process)sender).Dispose();
            Thread.Sleep(500);
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (_workFinished != null)
                {
                    _workFinished();
                }
                Step = DISteps.None;
            }));
        }

        /// <summary>
        /// Withdraws an item that is waiting to download: only Ready moves to None, and the result
        /// tells the caller whether it did.
        /// </summary>
        public bool resetStep()
        {
            if (Step != DISteps.Ready) return false;
            Step = DISteps.None;
            return true;
        }
        /// <summary>
        /// Raises _errorOccured if anyone has subscribed.
        /// </summary>
        void Error()
        {
            if (_errorOccured != null)
            {
                _errorOccured();
            }
        }
        /// <summary>
        /// Stage events without arguments, each raised only when it has subscribers.
        /// </summary>
        public event Action _downloadBegin;
        public event Action _installBegin;
        public event Action _workFinished;
        public event Action _errorOccured;
    }

    /// <summary>
    /// 搜索配置
    /// </summary>
    public class ConfSearch : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性被改变
        /// </summary>
        /// <param name="propertyName">需要通知属性的名称</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public ConfSearch()
        {
            // The static translator event keeps a reference to this instance for as long as it
            // stays subscribed. Its firing restores the default search options.
            Internationalization.Translator.TranslatI18N._actionUseDefault += new Action(onDefaultSetttings);
        }

        /// <summary>
        /// Snapshots every boolean filter before resetting, because the SearchFilter setter saves
        /// and announces only SearchFilter. Each boolean that changed is then announced here by
        /// comparing it with its snapshot.
        /// </summary>
        private void onDefaultSetttings()
        {

            bool lvControlPanel = this.FilterControlPanel;
            bool lvNormal = this.FilterNormal;
            bool lvDocuments = this.FilterMyDocuments;
            bool lvMusic = this.FilterMyMusic;
            bool lvPictures = this.FilterMyPictures;
            bool lvVideos = this.FilterMyVideos;
            bool lvPrograms = this.FilterPrograms;

            this.SearchFilter = ResultTypes.RESULT_ALL;

            if (lvControlPanel != this.FilterControlPanel)
            {
                this.NotifyPropertyChanged("FilterControlPanel");
            }
            if (lvNormal != this.FilterNormal)
            {
                this.NotifyPropertyChanged("FilterNormal");
            }
            if (lvDocuments != this.FilterMyDocuments)
            {
                this.NotifyPropertyChanged("FilterMyDocuments");
            }
            if (lvMusic != this.FilterMyMusic)
            {
                this.NotifyPropertyChanged("FilterMyMusic");
            }
            if (lvPictures != this.FilterMyPictures)
            {
                this.NotifyPropertyChanged("FilterMyPictures");
            }
            if (lvVideos != this.FilterMyVideos)
            {
                this.NotifyPropertyChanged("FilterMyVideos");
            }
            if (lvPrograms != this.FilterPrograms)
            {
                this.NotifyPropertyChanged("FilterPrograms");
            }

            // Turning the internet search back on also saves it through that property's setter.
            this.ShowInternetSearch = true;
        }

        /// <summary>
        /// Loaded from settings when the instance is created.
        /// </summary>
        ResultTypes _searchFilter = readSearchFilter();
        public ResultTypes SearchFilter
        {
            get
            {
                return _searchFilter;
            }
            set
            {
                if (value == _searchFilter) return;
                _searchFilter = value;
                NotifyPropertyChanged("SearchFilter");
                // Every effective change is written back to the settings.
                saveSearchFilter( value);
            }
        }

        /// <summary>
        /// Any failure, such as a missing entry or a value of the wrong type, falls back to
        /// RESULT_ALL.
        /// </summary>
        private static ResultTypes readSearchFilter()
        {
            ResultTypes ret = ResultTypes.RESULT_ALL;
            try
            {
                object v = Properties.Settings.Default["SearchFilter"];
                ret = (ResultTypes)v;
            }
            catch (Exception)
            {
                ret = ResultTypes.RESULT_ALL;
            }
            return ret;
        }
        /// <summary>
        /// Stores the filter as an int and sets Configure.SettingsChanged. It returns false if
        /// either step throws.
        /// </summary>
        private static bool saveSearchFilter(ResultTypes value)
        {
            try
            {
                Properties.Settings.Default["SearchFilter"] = (int)value;
                Configure.SettingsChanged = true;
            }
            catch (Exception erro)
            {
                return false;
            }
            return true;
        }

        private bool saveSearchFilter()
        {
            return saveSearchFilter(_searchFilter);
        }

        /// <summary>
        /// Each filter boolean reads one flag of _searchFilter. Its setter acts only when the
        /// requested value differs from the current one, so the XOR flips exactly that flag. For
        /// example, if Music is set, setting FilterMyMusic to false clears it.
        /// </summary>
        public bool FilterControlPanel
        {
            get
            {
                return (_searchFilter & ResultTypes.ControlPanel) > 0;
            }
            set
            {
                if (value == this.FilterControlPanel) return;
                // Assigning through SearchFilter saves the new filter and announces SearchFilter.
                // The next line announces this boolean itself.
                this.SearchFilter ^= ResultTypes.ControlPanel;
                this.NotifyPropertyChanged("FilterControlPanel");
            }
        }
    

        public bool FilterMyDocuments
        {
            get
            {
                return (_searchFilter & ResultTypes.Document) > 0;
            }
            set
            {
                if (value == this.FilterMyDocuments) return;
                this.SearchFilter ^= ResultTypes.Document;
                this.NotifyPropertyChanged("FilterMyDocuments");
            }
        }
        public bool FilterMyMusic
        {
            get
            {
                return (_searchFilter & ResultTypes.Music) > 0;
            }
            set
            {
                if (value == this.FilterMyMusic) return;
                this.SearchFilter ^= ResultTypes.Music;
                this.NotifyPropertyChanged("FilterMyMusic");
            }
        }
        public bool FilterMyPictures
        {
            get
            {
                return (_searchFilter & ResultTypes.Picture) > 0;
            }
            set
            {
                if (value == this.FilterMyPictures) return;
                this.SearchFilter ^= ResultTypes.Picture;
                this.NotifyPropertyChanged("FilterMyPictures");
            }
        }
        public bool FilterMyVideos
        {
            get
            {
                return (_searchFilter & ResultTypes.Video) > 0;
            }
            set
            {
                if (value == this.FilterMyVideos) return;
                this.SearchFilter ^= ResultTypes.Video;
                this.NotifyPropertyChanged("FilterMyVideos");
            }
        }
        public bool FilterPrograms
        {
            get
            {
                return (_searchFilter & ResultTypes.Program) > 0;
            }
            set
            {
                if (value == this.FilterPrograms) return;
                this.SearchFilter ^= ResultTypes.Program;
                this.NotifyPropertyChanged("FilterPrograms");
            }
        }
        public bool FilterNormal
        {
            get
            {
                return (_searchFilter & ResultTypes.File) > 0;
            }
            set
            {
                if (value == this.FilterNormal) return;
                this.SearchFilter ^= ResultTypes.File;
                this.NotifyPropertyChanged("FilterNormal");
            }
        }
        
        /// <summary>
        /// Any read failure leaves internet search shown.
        /// </summary>
        private static bool readShowInternetSearch()
        {
            bool ret = true;
            try
            {
                object v = Properties.Settings.Default["ShowInternetSearch"];
                ret = (bool)v;
            }
            catch (Exception)
            {
                ret = true;
            }
            return ret;
        }
        private static bool saveShowInternetSearch(bool value)
        {
            try
            {
                Properties.Settings.Default["ShowInternetSearch"] = value;
                Configure.SettingsChanged = true;
            }
            catch (Exception erro)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Loaded from settings when the instance is created, like _searchFilter.
        /// </summary>
        bool _showInternetSearch = readShowInternetSearch();

        public bool ShowInternetSearch
        {
            get
            {
                return _showInternetSearch;
            }
            set
            {
                // Unchanged values are neither announced nor saved.
                if (_showInternetSearch == value)
                    return;

                _showInternetSearch = value;
                this.NotifyPropertyChanged("ShowInternetSearch");
                saveShowInternetSearch(value);
            }
        }

        /// <summary>
        /// 搜索进程， 无结果=》NoResult， 搜索开始=》Begin， 搜索中=》Searching
        /// </summary>
        public enum SearchingSteps
        {
            Normal,
            /// <summary>
            /// 搜索begin
            /// </summary>
            Begin,
            /// <summary>
            /// 搜索中
            /// </summary>
            Searching,
            /// <summary>
            /// 没有搜索到结果
            /// </summary>
            NoResult,
        }
        /// <summary>
        /// Starts at Normal, the first enum member.
        /// </summary>
        SearchingSteps _searchingStep;
        public SearchingSteps SearchingStep
        {
            get
            {
                return _searchingStep;
            }
            set
            {
                if (value == _searchingStep) return;
                _searchingStep = value;

                NotifyPropertyChanged("SearchingStep");

                // The note shows only while a search begins or has found nothing. For example,
                // moving to Searching hides it and empties SearchNoteText.
                IsShowSearchNote = _searchingStep == SearchingSteps.NoResult || _searchingStep == SearchingSteps.Begin;
                // SearchNoteText depends only on the step, so it is announced on every step
                // change.
                NotifyPropertyChanged("SearchNoteText");
            }
        }
        bool _isShowSearchNote = true;
        public bool IsShowSearchNote
        {
            get
            {
                return _isShowSearchNote;
            }
            private set
            {
                if (value == _isShowSearchNote) return;
                _isShowSearchNote = value;

                NotifyPropertyChanged("IsShowSearchNote");
            }
        }
        public string SearchNoteText
        {
            get
            {
                // Normal and Searching fall to the default case and yield an empty string. The two
                // other states get translated text.
                switch (_searchingStep)
                {
                    case SearchingSteps.NoResult:
                        return Internationalization.Translator.TranslatI18N.GetLanguageValue("tr.Search.NoResult", "No Items Match your Search Query");
                    case SearchingSteps.Begin:
                        return Internationalization.Translator.TranslatI18N.GetLanguageValue("tr.Search.Searching", "Searching...");
                    default:
                        return "";
                }
            }
        }
    }

}
