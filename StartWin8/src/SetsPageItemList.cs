namespace StartWin8
{
    using System.Collections.ObjectModel;
    using ExternalControl;
    using Internationalization;
    using Internationalization.Translator;

    /// <summary>
    /// One page of the settings window, its name translated on each read.
    /// </summary>
    public class SetsPageItem : NotifyPropertyChangedBase
    {
        private string _nameKey;
        private string _defName;

        public SetsPageItem(string nameKey, string defName, object page)
        {
            TranslatI18N._languageChanged += new I18N.LanguageChangedHandler(onLanguageChanged);
            this._nameKey = nameKey;
            this._defName = defName;
            this.Page = page;
        }

        public string Name
        {
            get { return TranslatI18N.GetLanguageValue(_nameKey, _defName); }
        }

        public object Page { get; private set; }

        private void onLanguageChanged(string lc)
        {
            NotifyPropertyChanged("Name");
        }
    }

    public class SetsPageItemList : ObservableCollection<SetsPageItem>
    {
        static SetsPageItemList _default = null;

        /// <summary>
        /// Created on first call only, like the apps list.
        /// </summary>
        public static SetsPageItemList getList()
        {
            if (_default == null)
            {
                _default = new SetsPageItemList();
                _default.Add(new SetsPageItem("tr.Sets.General", "General", new SetsPageGeneral()));
                _default.Add(new SetsPageItem("tr.Sets.StartMenuItems", "Start Menu Items", new SpecialProgramControlSetting()));
                _default.Add(new SetsPageItem("tr.Sets.Search", "Search", new SetsPageSearch()));
                _default.Add(new SetsPageItem("tr.Sets.Update", "Update", new SetsPageUpdate()));
                _default.Add(new SetsPageItem("tr.Sets.Apps", "Apps", new EvrovexApps()));
            }
            return _default;
        }
    }
}
