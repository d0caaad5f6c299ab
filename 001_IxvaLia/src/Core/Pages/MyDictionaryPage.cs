/*
 * Backs the saved-words screen: it fills WordsList from the stored favorites and removes or clears
 * entries in Settings. When the page is about to close, it writes the list's current order back to
 * Settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class MyDictionaryPage : BasePage
    {
        public ObservableCollection<WordPreview> WordsList { get; private set; } = new ObservableCollection<WordPreview>();

        public MyDictionaryPage()
        {
            EventAnalyst.TrackEvent(SanEvents.ShownMyDictPage);
        }

        public void LoadMyDictionary()
        {
            var words = Settings.FavoriteWords;
            if (words.Length != 0)
            {
                WordsList.Clear();
                foreach (var word in words)
                    WordsList.Add(new WordPreview { Id = word[0], Name = word[1] });
            }
        }

        public void RemoveWord(WordPreview word)
        {
            if (Settings.IsInFavorites(word.Name))
                Settings.RemoveWordFromFavorites(Settings.FavoriteWords, word.Name);

            // WordsList is not changed here, so the event fires only if the view already removed
            // the item.
            if (this.WordsList.Count == 0)
                this.AllWordsRemoved?.Invoke(this, EventArgs.Empty);
        }

        public void ClearWords()
        {
            if (WordsList != null)
                WordsList.Clear();
            Settings.ClearFavoriteWords(Settings.FavoriteWords);
        }

        public event EventHandler AllWordsRemoved;

        public override void OnPageWillClose()
        {
            this.SaveWordsOrder();
            base.OnPageWillClose();
        }

        /// <summary>
        /// Serializes each entry as id, a pipe and name, joined by semicolons with a trailing one,
        /// so ids 1 and 2 named a and b give "1|a;2|b;". An empty list writes nothing.
        /// </summary>
        private void SaveWordsOrder()
        {
            if (WordsList?.Count > 0)
            {
                var orderedWords = string.Join(";", this.WordsList.Select(i => i.Id + "|" + i.Name));
                Settings.ReplaceFavorite(orderedWords + ";");
            }
        }

        public string Title
        {
            get
            {
                return "My dictionary  ◦  IxvaLia";
            }
        }
    }
}
