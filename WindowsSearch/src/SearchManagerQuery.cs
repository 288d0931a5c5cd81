using System;
using System.Data.OleDb;

namespace WindowsSearch
{
    /// <summary>
    /// The kinds of result a search reports and a filter may allow.
    /// </summary>
    [Flags]
    public enum ResultTypes
    {
        File = 0x1,
        Document = 0x2,
        Music = 0x4,
        Picture = 0x8,
        Video = 0x10,
        Program = 0x20,
        ControlPanel = 0x40,
        /// <summary>
        /// Each kind is its own bit, so filters combine with |. RESULT_ALL is 0x7F.
        /// </summary>
        RESULT_ALL = File | Document | Music | Picture | Video | Program | ControlPanel,
    }

    public enum SearchSteps
    {
        Start,
        End,
    }

    public partial class SearchManager
    {
        private const string ConnectionString = "Provider=Search.CollatorDSO;Extended Properties='Application=Windows';";
        /// <summary>
        /// The query has no name condition, so every indexed file row is read and matched in code.
        /// Cost grows with the index size, not with the number of hits.
        /// </summary>
        private const string Query = "SELECT System.ItemNameDisplay, System.ItemUrl, System.Kind, System.FileExtension FROM SystemIndex WHERE SCOPE='file:'";

        /// <summary>
        /// Starts a search on a task, or, while one runs, holds the request (replacing any held
        /// one) until it ends. Each search reports Start, its rows until ca returns false, then End.
        /// </summary>
        public void doSearchAsy(string text, ResultTypes filter, SearchCallback ca, SearchStep ss)
        {
            lock (this)
            {
                if (this._searching)
                {
                    // Only the latest held request survives. Earlier held ones are dropped without
                    // Start or End callbacks.
                    this._next = new PeddingData(text, filter, ca, ss);
                    return;
                }
                this._searching = true;
            }
            this._preTask = this._taskFactory.StartNew(() =>
            {
                try
                {
                    ss(SearchSteps.Start);
                    // Empty or null text still reports Start and End, with no rows between them.
                    if (!string.IsNullOrEmpty(text))
                    {
                        queryIndex(text, filter, ca);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
                finally
                {
                    // End is reported even after an exception, before the next held search is
                    // taken up.
                    ss(SearchSteps.End);
                    lock (this)
                    {
                        // Called with the lock held.
                        this.onSearchPendding();
                    }
                }
            });
        }

        /// <summary>
        /// Reads the Windows Search index for items whose name contains text, ignoring case. The
        /// index's provider takes no command parameters, so the names are matched here.
        /// </summary>
        private static void queryIndex(string text, ResultTypes filter, SearchCallback ca)
        {
            using (OleDbConnection connection = new OleDbConnection(ConnectionString))
            using (OleDbCommand command = new OleDbCommand(Query, connection))
            {
                connection.Open();
                using (OleDbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader[0] as string;
                        if (name == null || name.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
                            continue;
                        ResultTypes type = kindOf(reader[2], reader[3] as string);
                        // A filter of 0 rejects every row.
                        if ((type & filter) == 0)
                            continue;
                        if (!ca(name, reader[1] as string, type))
                            break;
                    }
                }
            }
        }

        private static ResultTypes kindOf(object kinds, string extension)
        {
            // The .cpl extension is checked first, so it wins over any kind.
            if (string.Equals(extension, ".cpl", StringComparison.OrdinalIgnoreCase))
                return ResultTypes.ControlPanel;
            string[] names = kinds as string[];
            // System.Kind can be multi-valued and arrive as string[]. Only its first entry
            // decides. A missing or unknown kind gives File.
            string kind = names != null && names.Length > 0 ? names[0] : kinds as string;
            switch (kind)
            {
                case "document":
                    return ResultTypes.Document;
                case "music":
                    return ResultTypes.Music;
                case "picture":
                    return ResultTypes.Picture;
                case "video":
                case "movie":
                    return ResultTypes.Video;
                case "program":
                case "link":
                    return ResultTypes.Program;
                default:
                    return ResultTypes.File;
            }
        }
    }
}
