/*
 * Describes one style option with a translated name and description and a handler that applies it
 * when doSetStyle is called.
 */
namespace StartWin8
{
    using Internationalization.Translator;
    using Internationalization;

    public delegate void SetStyleHandler();
    public class Win7StyleSetter : NotifyPropertyChangedBase
    {
        private string _nameKey;
        private string _defName;
        private string _descriptionKey;
        private string _defDescription;

        /// <summary>
        /// Subscribes to the shared language-change event so bound views re-read the texts; a null
        /// handler leaves SetStyleEvent null, and then doSetStyle returns false.
        /// </summary>
        public Win7StyleSetter(string nk, string dn, string desk,string ddes, SetStyleHandler handler)
        {
            TranslatI18N._languageChanged += new I18N.LanguageChangedHandler(onLanguageChanged);
            this._nameKey = nk;
            this._defName = dn;
            this._descriptionKey = desk;
            this._defDescription = ddes;

            this.SetStyleEvent += handler;
        }

        /// <summary>
        /// Resolved on every read, so after a language change only a PropertyChanged notice is
        /// needed.
        /// </summary>
        public string Name
        {
            get { return TranslatI18N.GetLanguageValue(_nameKey, _defName); }
        }

        public string Description
        {
            get { return TranslatI18N.GetLanguageValue(_descriptionKey, _defDescription); }
        }

        public event SetStyleHandler SetStyleEvent;

        public bool doSetStyle()
        {
            if (SetStyleEvent != null)
                this.SetStyleEvent();
            else
                return false;

            return true;
        }

        private void onLanguageChanged(string lc)
        {
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("Description");
        }
    }
}
