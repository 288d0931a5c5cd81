/*
 * Drives SearchManager.doSearchAsy with three queries while the first is held inside its Start
 * step. The expected log shows a request made during a search waiting for it, and a later request
 * replacing one still waiting, so "second" never runs.
 */
using System.Collections.Generic;
using System.Threading;
using WindowsSearch;
using Xunit;

namespace StartWin8.Tests
{
    public class SearchManagerTests
    {
        [Fact]
        public void ARequestMadeWhileSearchingRunsAfterItAndANewerOneReplacesIt()
        {
            List<string> steps = new List<string>();
            ManualResetEventSlim firstStarted = new ManualResetEventSlim(false);
            ManualResetEventSlim releaseFirst = new ManualResetEventSlim(false);
            ManualResetEventSlim lastEnded = new ManualResetEventSlim(false);
            SearchManager.SearchCallback rows = (name, path, type) => true;
            // Logs each step as text:step; the first search's Start blocks until released, up to 5
            // s, and the third's End signals the test.
            SearchManager.SearchStep Report(string text)
            {
                return step =>
                {
                    lock (steps)
                    {
                        steps.Add(text + ":" + step);
                    }
                    if (text == "first" && step == SearchSteps.Start)
                    {
                        firstStarted.Set();
                        releaseFirst.Wait(5000);
                    }
                    if (text == "third" && step == SearchSteps.End)
                    {
                        lastEnded.Set();
                    }
                };
            }

            SearchManager manager = new SearchManager();
            manager.doSearchAsy("first", ResultTypes.RESULT_ALL, rows, Report("first"));
            Assert.True(firstStarted.Wait(5000));
            // Both arrive while "first" is blocked; the expected log has no "second", so "third"
            // must displace it.
            manager.doSearchAsy("second", ResultTypes.RESULT_ALL, rows, Report("second"));
            manager.doSearchAsy("third", ResultTypes.RESULT_ALL, rows, Report("third"));
            releaseFirst.Set();

            Assert.True(lastEnded.Wait(5000));
            lock (steps)
            {
                Assert.Equal(new[] { "first:Start", "first:End", "third:Start", "third:End" }, steps);
            }
        }
    }
}
