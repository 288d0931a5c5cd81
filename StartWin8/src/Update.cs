/*
 * Tracks whether a newer build of the running assembly is available and exposes the result as
 * bindable properties. The constructor reads the persisted auto-check flag and last-check time,
 * and starts a check when auto-check is on and enough days have passed. doCheckUpdate posts an
 * asynchronous HTTP request; GetResponseCallback reads a JSON reply on a background thread, then
 * hands the result to the dispatcher thread, which sets LatestVersion, DetailUrl, UpdateError and
 * UpdateStep. Each setter raises PropertyChanged only when the value really changes, and the
 * settings-backed setters also write to application settings.
 */
namespace StartWin8 {
  using System;
  using System.Windows;
  using System.Net;
  using System.Runtime.Serialization.Json;
  using System.ComponentModel;
  using System.Diagnostics;

  public class Update : DependencyObject, INotifyPropertyChanged {
    #region Constructor
    /// <summary>
    /// Field initializers run before the constructor body, so both persisted values are loaded by
    /// the time AutoCheckUpdate and LastDateTimeCheckUpdate are read there.
    /// </summary>
    System.DateTime _lastDateTimeCheckUpdate = readLastDateTimeCheckUpdate();
    private bool _autoCheckUpdate = readAutoCheckUpdate();
    

    private Version _currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
    private Version _latestVersion;

    private UpdateErrors _updateError = UpdateErrors.UnChecked;
    private CheckUpdateSteps _updateStep;
    bool _isCheckingUpdate;
    bool _isCheckedUpdate;
    public Update() {
      // LatestVersion starts equal to the running version, so its setter later accepts only
      // strictly newer versions.
      _latestVersion = _currentVersion;

      // Both handlers are attached to static events, which keep a reference to this instance.
      Internationalization.Translator.TranslatI18N._languageChanged += new Internationalization.I18N.LanguageChangedHandler(onLanuageChanged);
      Internationalization.Translator.TranslatI18N._actionUseDefault += new Action(onDefaultSetttings);
      if (AutoCheckUpdate) {
        TimeSpan timeSpanLast = System.DateTime.Now.Subtract(this.LastDateTimeCheckUpdate);
        // Days is the whole-day part of the span, so a check needs at least two full days. For
        // example, 1 day 23 hours gives Days = 1 and no check. A never-saved time reads back as
        // DateTime's default, which gives a very large span and always passes.
        if (timeSpanLast.Days > 1) {
          doCheckUpdate();
        }
      }
    }
    #endregion

    #region Private Methed

    /// <summary>
    /// Raising ErrorString makes bindings read the message again through the translator in the new
    /// language.
    /// </summary>
    private void onLanuageChanged(string e) {
      NotifyPropertyChanged("ErrorString");
    }

    /// <summary>
    /// Returns at once while a check is running, so repeated calls cannot start overlapping
    /// requests. Otherwise it resets the error to UnChecked and sends the request without blocking.
    /// </summary>
    public void doCheckUpdate() {
      if (UpdateStep == CheckUpdateSteps.Checking) {
        return;
      }
      UpdateStep = CheckUpdateSteps.Checking;
      UpdateError = UpdateErrors.UnChecked;
      HttpWebRequest request = WebRequest.CreateHttp("http://update.vendor.example/onestart/api_software.php");

      request.Method = "POST";
      request.ContentType = "application/x-www-form-urlencoded";
      request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
    }
    /// <summary>
    /// Runs on a thread other than the UI thread. Any failure while getting or reading the response
    /// becomes a null jsonInfo, and the stream and response are closed whether or not parsing
    /// succeeded.
    /// </summary>
    private void GetResponseCallback(IAsyncResult asynchronousResult) {

      JsonUpdate jsonInfo = null;
      System.Net.WebResponse response = null;
      System.IO.Stream newStream = null;
      HttpWebRequest request = asynchronousResult.AsyncState as HttpWebRequest;
      if (request!=null ) {
        try {
          response = request.EndGetResponse(asynchronousResult);
          newStream = response.GetResponseStream();
          DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(JsonUpdate));
          jsonInfo = (JsonUpdate)json.ReadObject(newStream);
        } catch (Exception ) {
          jsonInfo = null;
        }
        if (newStream !=null ) {
          newStream.Close();
        }
        if (response != null) {
          response.Close();
        }
      }
      
      // UpdateStep and the other properties raise PropertyChanged for bound UI, so they are set on
      // the object's own dispatcher thread. Invoke blocks the callback thread until the lambda
      // finishes.
      this.Dispatcher.Invoke(new System.Action(() => {
        // A null result covers both request failures and unreadable JSON, and a missing or empty
        // DetailUrl is treated the same way; all of these are reported as NetWork. A missing or
        // malformed version string is reported as Parsing.
        if (jsonInfo != null && !string.IsNullOrEmpty(jsonInfo.DetailUrl)) {
          System.Version newVersion;
          if (!Version.TryParse(jsonInfo.VersionString, out newVersion)) {
            UpdateError = UpdateErrors.Parsing;
            UpdateStep = CheckUpdateSteps.Checked;
          } else if (newVersion > CurrentVersion) {
            LatestVersion = newVersion;
            try {
              DetailUrl = jsonInfo.DetailUrl;
              UpdateError = UpdateErrors.NoError;
              UpdateStep = CheckUpdateSteps.Checked;
              // The last-check time is saved only on this path, when a newer version was found.
              LastDateTimeCheckUpdate = DateTime.Now;
            } catch {
              UpdateError = UpdateErrors.Parsing;
              UpdateStep = CheckUpdateSteps.Checked;
            }
          } else {
            UpdateError = UpdateErrors.AlreadyLatest;
            UpdateStep = CheckUpdateSteps.Checked;
          }
        } else {
          UpdateError = UpdateErrors.NetWork;
          UpdateStep = CheckUpdateSteps.Checked;
        }
      }));
    }
    #endregion

    #region Properties
    /// <summary>
    /// Returns DateTime's default value when the setting is missing or not a DateTime.
    /// </summary>
    static DateTime readLastDateTimeCheckUpdate() {
      System.DateTime _LastDateTimeCheckUpdate = new DateTime();
      try {
        var setting = StartWin8.Properties.Settings.Default["LastDateTimeCheckUpdate"];
        _LastDateTimeCheckUpdate = (DateTime)(setting);
      } catch (Exception) { }
      return _LastDateTimeCheckUpdate;
    }
    public System.DateTime LastDateTimeCheckUpdate {
      get { return _lastDateTimeCheckUpdate; }

      // Besides notifying bindings, the new value is written to application settings and the
      // shared SettingsChanged flag is set.
      private set {
        if (value == _lastDateTimeCheckUpdate) {
          return;
        }
        _lastDateTimeCheckUpdate = value;
        NotifyPropertyChanged("LastDateTimeCheckUpdate");
        StartWin8.Properties.Settings.Default["LastDateTimeCheckUpdate"] = value;
        ConfigureWraper.Configure.SettingsChanged = true;
      }
    }

    /// <summary>
    /// Falls back to false when the setting is missing or not a bool.
    /// </summary>
    static bool readAutoCheckUpdate() {
      var _AutoCheckUpdate = false;
      try {
        var setting = StartWin8.Properties.Settings.Default["AutoCheckUpdate"];
        _AutoCheckUpdate = (bool)(setting);
      } catch (Exception) {
        _AutoCheckUpdate = false;
      }
      return _AutoCheckUpdate;
    }
    public bool AutoCheckUpdate {
      get { return _autoCheckUpdate; }
      set {
        if (value == _autoCheckUpdate) {
          return;
        }
        _autoCheckUpdate = value;
        NotifyPropertyChanged("AutoCheckUpdate");
        StartWin8.Properties.Settings.Default["AutoCheckUpdate"] = value;
        ConfigureWraper.Configure.SettingsChanged = true;
      }
    }

    public Version CurrentVersion {
      get { return _currentVersion; }
    }

    public string CurrentVersionString {
      get { return _currentVersion.ToString(); }
      // Assignments are ignored; the value always comes from the assembly version.
      set { /* Empty*/ }
    }

    public Version LatestVersion {
      get { return _latestVersion; }

      // Ignores any value not greater than the current one, so LatestVersion never goes down
      // during the object's life.
      set {
        if (value <= _latestVersion) {
          return;
        }
        _latestVersion = value;
        NotifyPropertyChanged("LatestVersion");
        NotifyPropertyChanged("LatestVersionString");
      }
    }

    public string LatestVersionString {
      get { return _latestVersion.ToString(); }
      set{ /* Empty*/}
    }

    public string DetailUrl { get; private set; }

    /// <summary>
    /// Opens DetailUrl only when it parses as an absolute http or https URI. It returns false for a
    /// null or relative URL, for any other scheme, or when Process.Start throws.
    /// </summary>
    public bool NaviDetailUrl() {
      try {
        Uri detailUri;
        if (!Uri.TryCreate(this.DetailUrl, UriKind.Absolute, out detailUri)
            || (detailUri.Scheme != Uri.UriSchemeHttp && detailUri.Scheme != Uri.UriSchemeHttps)) {
          return false;
        }
        Process.Start(detailUri.AbsoluteUri);
        return true;
      } catch (Exception) { }
      return false;
    }
    public CheckUpdateSteps UpdateStep {
      get { return _updateStep; }

      // Keeps IsCheckingUpdate and IsCheckedUpdate consistent with the step: at most one of them
      // is true.
      private set {
        if (value == _updateStep) {
          return;
        }
        _updateStep = value;
        NotifyPropertyChanged("UpdateStep");
        this.IsCheckingUpdate = value == CheckUpdateSteps.Checking;
        this.IsCheckedUpdate = value == CheckUpdateSteps.Checked;
      }
    }

    public bool IsCheckingUpdate {
      get { return _isCheckingUpdate; }
      set {
        if (value == _isCheckingUpdate) {
          return;
        }
        _isCheckingUpdate = value;
        NotifyPropertyChanged("IsCheckingUpdate");
      }
    }

    public bool IsCheckedUpdate {
      get { return _isCheckedUpdate; }
      set {
        if (value == _isCheckedUpdate) {
          return;
        }
        _isCheckedUpdate = value;
        NotifyPropertyChanged("IsCheckedUpdate");
      }
    }

    public UpdateErrors UpdateError {
      get { return _updateError; }

      // ErrorString and NeedUpdate are both derived from this field, so both are notified here.
      set {
        if (_updateError == value) {
          return;
        }
        _updateError = value;
        NotifyPropertyChanged("ErrorString");
        NotifyPropertyChanged("NeedUpdate");
      }
    }
    public bool NeedUpdate {
      get { return (_updateError == UpdateErrors.NoError); }
    }
    public string ErrorString {
      get {
        // UnChecked has no case of its own and falls to the default "Unknown Error" text.
        switch (_updateError) {
          case UpdateErrors.NoError:
            return Internationalization.Translator.TranslatI18N.GetLanguageValue("TR_UPDATEERROR_NOERRER", "Check update Successfully");
          case UpdateErrors.AlreadyLatest: 
            return Internationalization.Translator.TranslatI18N.GetLanguageValue("TR_UPDATEERROR_ALREADYLATEST", "Already Latest Version");
            case UpdateErrors.NetWork:
            return Internationalization.Translator.TranslatI18N.GetLanguageValue("TR_UPDATEERROR_NETWORK", "Network Error"); 
            case UpdateErrors.Parsing:
            return Internationalization.Translator.TranslatI18N.GetLanguageValue("TR_UPDATEERROR_PARSING", "Parsing Information Error"); 
          default:
            return Internationalization.Translator.TranslatI18N.GetLanguageValue("TR_UPDATEERROR_UNKNOWNE", "Unknown Error");
        }
      }
    }
    /// <summary>
    /// Restoring defaults turns auto-check on, which also saves that choice through the
    /// AutoCheckUpdate setter.
    /// </summary>
    private void onDefaultSetttings() {
      AutoCheckUpdate = true;
    }

    #endregion

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged(String propertyName) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
