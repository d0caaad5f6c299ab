/*
 * Writes history, favourites, the dictionary order and one dictionary flag through Settings, then
 * reads them back through a new SettingsImplementation. IXVALIA_SETTINGS points at a fresh temp
 * file before the first implementation is created, and replacing CrossSettings.Current stands in
 * for a restart.
 */
using System;
using System.IO;
using System.Linq;
using IxvaLia.Core;
using Plugin.Settings;
using Xunit;

namespace IxvaLia.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void HistoryFavouritesAndOrderSurviveRestart()
        {
            var file = Path.Combine(Path.GetTempPath(), "ixvalia-settings-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("IXVALIA_SETTINGS", file);
            CrossSettings.Current = new SettingsImplementation();

            Settings.WordsHistory.AddWordToHistory("5", "अग्नि");
            Settings.WordsHistory.AddWordToHistory("7", "देव");
            Settings.WordsHistory.AddWordToHistory("-1", "अग्नि"); // seen again without an id: moves to the top, keeps id 5
            Settings.FavoriteWords.AddWordToFavorites("देव");     // takes its id from history
            Settings.DictionariesOrder = "Wilson,Monier,Macdonell";
            Settings.IsApte = false;

            CrossSettings.Current = new SettingsImplementation(); // as after a restart: read back from the file

            // Re-adding अग्नि put it back at the top, so it comes before देव. IsMonier was never
            // set, so it keeps its default of true.
            Assert.Equal(new[] { "5|अग्नि", "7|देव" }, Settings.WordsHistory.Select(i => string.Join("|", i)));
            Assert.Equal(new[] { "7", "देव" }, Settings.FavoriteWords.Single());
            Assert.Equal("Wilson,Monier,Macdonell", Settings.DictionariesOrder);
            Assert.False(Settings.IsApte);
            Assert.True(Settings.IsMonier);
            File.Delete(file);
        }
    }
}
