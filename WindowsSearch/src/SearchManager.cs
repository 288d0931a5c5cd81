/*
 * Runs searches one at a time with one slot for a waiting request. A request held in _next, with
 * its text, result filter, result callback and step callback, is bundled in PeddingData. When a
 * search finishes, onSearchPendding clears the _searching flag and starts the waiting request
 * through doSearchAsy.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Threading.Tasks;
using System.Windows;

namespace WindowsSearch
{
    public partial class SearchManager : IDisposable
    {
        private void onSearchPendding()
        {
            // The flag is cleared first, so the manager counts as idle both when nothing is
            // waiting and before the queued search starts.
            this._searching = false;
            var next = this._next;
            if (next == null)
            {
                return;
            }
            var obj = next;
            // Emptying the slot before restarting keeps the same request from running again at the
            // next completion.
            this._next = null;
            this.doSearchAsy(obj._text, obj._filter, obj._ca, obj._ss);
        }

        public SearchManager()
        {
            this._taskFactory = new TaskFactory();
            this._preTask = null;
            this._searching = false;
            this._next = null;
        }

        private void ReleaseResources()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private TaskFactory _taskFactory;

        private Task _preTask;

        private bool _searching;

        /// <summary>
        /// One slot: at most one request can wait here.
        /// </summary>
        private SearchManager.PeddingData _next;

        private class PeddingData
        {
            public PeddingData(string statement, ResultTypes filter, SearchCallback ca, SearchStep ss)
            {
                this._text = statement;
                this._filter = filter;
                this._ca = ca;
                this._ss = ss;
            }

            public string _text;

            public ResultTypes _filter;

            public SearchManager.SearchCallback _ca;

            public SearchManager.SearchStep _ss;
        }

        public delegate bool SearchCallback(string Name, string Path, ResultTypes type);

        public delegate void SearchStep(SearchSteps step);
    }
}
