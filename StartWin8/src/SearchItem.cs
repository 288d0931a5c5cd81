/*
 * Holds one search result and the observable list that a search fills. Each SearchItem keeps a
 * name, a path, an icon and a ResultTypes value. TypeName turns that value into a translated
 * category label, and Excute opens the path.
 */
namespace StartWin8
{
    using System;
    using System.Windows.Media.Imaging;
    using WindowsSearch;
using Internationalization;
using Internationalization.Translator;

    public class SearchItem
    {
        /// <summary>
        /// Numbered upward from ItFile = 0, so ItApp is 1 and ItPic is 5.
        /// </summary>
        public enum ItemType
        { 
            ItFile = 0,
            ItApp,
            ItMusic,
            ItVedio,
            ItDoc,
            ItPic
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public BitmapSource Icon { get; set; }
        /// <summary>
        /// Computed on each read from Type: each matched case asks the translator for its key and
        /// falls back to English. For example, Music looks up "tr.MyMusic" and yields "My Music"
        /// when no translation is found; File and unmatched types keep the "Normal" label.
        /// </summary>
        public string TypeName
        {
            get 
            {
                string strType = TranslatI18N.GetLanguageValue("tr.Normal", "Normal");
                switch (Type)
                {
                    case ResultTypes.File:
                        break;

                    case ResultTypes.Document:
                        strType = TranslatI18N.GetLanguageValue("tr.MyDocuments", "My Documents");
                        break;

                    case ResultTypes.Music:
                        strType = TranslatI18N.GetLanguageValue("tr.MyMusic", "My Music");
                        break;

                    case ResultTypes.Picture:
                        strType = TranslatI18N.GetLanguageValue("tr.MyPictures", "My Pictures");
                        break;
                    case ResultTypes.Program:
                        strType = TranslatI18N.GetLanguageValue("tr.Programs", "Programs");
                        break;

                    case ResultTypes.ControlPanel:
                        strType = TranslatI18N.GetLanguageValue("tr.ControlPanel", "Control Panel");
                        break;
                        
                    case ResultTypes.Video:
                        strType = TranslatI18N.GetLanguageValue("tr.MyVideos", "My Videos");
                        break;
                        
                    default:
                        break;
                }

                return strType;
            }
        }
        public ResultTypes Type { get; set; }

        /// <summary>
        /// Hands the path to Process.Start; any exception becomes false, so callers learn only that
        /// opening failed.
        /// </summary>
        public bool Excute()
        {
            try
            {
                System.Diagnostics.Process.Start(this.Path);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
       
    }

    public class SearchList : System.Collections.ObjectModel.ObservableCollection<SearchItem>
    { 
        /// <summary>
        /// Adds one result per call; adding to the ObservableCollection notifies any bound view.
        /// </summary>
        public void add(string name,string path,BitmapSource icon,ResultTypes type)
        {
            this.Add(new SearchItem() { Name = name, Type = type, Path = path, Icon = icon });
        }
    }

}
