/*
 * Checks that turning music off clears only the Music bit of a ConfSearch's SearchFilter, that a
 * new ConfSearch reads the same filter, and that TranslatI18N.UseDefault brings back every result
 * kind and internet search.
 */
using Internationalization.Translator;
using WindowsSearch;
using Xunit;

namespace StartWin8.Tests
{
    public class ConfSearchTests
    {
        [Fact]
        public void TurningMusicOffClearsOnlyMusicAndTheDefaultsRestoreAllKinds()
        {
            ConfSearch search = new ConfSearch();
            search.SearchFilter = ResultTypes.RESULT_ALL;
            search.ShowInternetSearch = false;

            search.FilterMyMusic = false;

            ResultTypes allButMusic = ResultTypes.RESULT_ALL & ~ResultTypes.Music;
            Assert.Equal(allButMusic, search.SearchFilter);
            Assert.False(search.FilterMyMusic);
            Assert.True(search.FilterMyVideos);
            // A second instance seeing the change means the filter is expected to live beyond one
            // object.
            Assert.Equal(allButMusic, new ConfSearch().SearchFilter);

            TranslatI18N.UseDefault();

            Assert.Equal(ResultTypes.RESULT_ALL, search.SearchFilter);
            Assert.True(search.ShowInternetSearch);
        }
    }
}
