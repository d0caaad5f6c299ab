/*
 * Plain data shapes for a verse: its text, its translations and the words in it, with each word's
 * form and title names. A text colour for translation styling is included, as is a text with an
 * observable collection of AttributedPart items that notifies listeners when parts are added or
 * removed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorraZo.Core.Models
{
    public class TextVerse
    {
        public string Text { get; set; }
        public IEnumerable<TextVerseTranslation> Translations { get; set; }
        public IEnumerable<TextVerseWord> Words { get; set; }
    }

    public class TextVerseWord
    {
        public string WordFormName { get; set; }
        public string WordTitleName { get; set; }
    }

    public class TextVerseTranslation
    {
        public int TranslationId { get; set; }
        public string Translation { get; set; }
    }

    public class TextTranslationStyling
    {
        public string TextColor { get; set; }
    }

    public class AttributedVerses
    {
        public string Text { get; set; }
        public ObservableCollection<AttributedPart> Attributes { get; set; }
    }
}
