/*
 * Backs the recent-words screen: it loads the stored history into WordsList as HistoryWord items
 * and keeps each entry's favorites flag in step with Settings. Removal, favorite toggling and
 * clearing write through to Settings, and AllWordsRemoved tells the view when the list has
 * emptied.
 */
using System;
using System.Collections.ObjectModel;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class HistoryPage : BasePage
    {
        public ObservableCollection<HistoryWord> WordsList { get; private set; } = new ObservableCollection<HistoryWord>();

		public HistoryPage()
        {
            EventAnalyst.TrackEvent(SanEvents.ShownHistoryPage);
        }

        public void LoadWordsHistory()
        {
            var words = Settings.WordsHistory;
            // Each stored entry is read as an id at index 0 and a name at index 1; an empty
            // history leaves the current list untouched rather than clearing it.
            if (words.Length != 0)
            {
                WordsList.Clear();
                foreach (var word in words)
                {
                    var newWord = new HistoryWord { Id = word[0], Name = word[1], InFavorites = Settings.IsInFavorites(word[1]) };
                    WordsList.Add(newWord);
                }
            }
        }

        public void RemoveWord(HistoryWord word)
        {
            // Only Settings is changed here, so the caller must already have taken the item out of
            // WordsList for the empty check to raise the event.
            Settings.RemoveWordFromHistory(Settings.WordsHistory, word.Name);

            if (this.WordsList.Count == 0)
                this.AllWordsRemoved?.Invoke(this, EventArgs.Empty);
        }

        public void ChangeInFavorites(HistoryWord word)
        {
            var isWordInFavorites = Settings.IsInFavorites(word.Name);
            // InFavorites already holds the state the user chose; Settings is touched only when
            // that differs from the stored state, so repeated calls never add or remove a word
            // twice.
            if (word.InFavorites && !isWordInFavorites)
            {
                Settings.AddWordToFavorites(Settings.FavoriteWords, word.Name, word.Id);
                MessageService.ShowMessage("Added to My Dictionary", true);
                EventAnalyst.TrackEvent(SanEvents.AddedToOwnDict);
            }
            if (!word.InFavorites && isWordInFavorites)
            {
                Settings.RemoveWordFromFavorites(Settings.FavoriteWords, word.Name);
                MessageService.ShowMessage("Removed from My Dictionary", true);
            }
        }

        public void ClearHistory()
        {
            if (WordsList != null)
                WordsList.Clear();
            Settings.ClearWordsHistory(Settings.WordsHistory);
        }

        public event EventHandler AllWordsRemoved;

        public string Title
        {
            get
            {
                return "Recent words  ◦  IxvaLia";
            }
        }
    }
}
