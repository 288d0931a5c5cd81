/*
 * Holds settings for a search query: a row limit that defaults to 10, a column choice that
 * defaults to path, and directory and extension strings that start null.
 */
namespace StartWin8
{
    class WindowsSerach
    {
        public WindowsSerach()
        {
            this.MaxRow = 10;
            QuerySelectColumns = SelectColumTypes.path;
        }

        public int MaxRow { set; get; }
        public SelectColumTypes QuerySelectColumns { get; set; }
        public string Directory { set; get; }
        public string Extention { set; get; }

        public enum SelectColumTypes
        {
            author, fileext, path, date, rank
        }

    }
}
