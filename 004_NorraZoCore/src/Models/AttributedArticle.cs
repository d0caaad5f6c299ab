/*
 * Describes article text with styled ranges. AttributedArticle carries the text, its
 * AttributedPart ranges and a string-keyed map of integer positions. Each AttributedPart marks a
 * range of that text by start index, end index and length, with a ColorizableParts type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorraZo.Core.Models
{
    public class AttributedArticle
    {
        public AttributedArticle() { }

        public string Text { get; set; }
        public ObservableCollection<AttributedPart> Attributes { get; set; }
        public Dictionary<string, int> OriginPositions { get; set; }
    }

    public class AttributedPart
    {
        public int StartInd { get; set; }
        public int EndInd { get; set; }
        public int Length { get; set; }

        public ColorizableParts Type { get; set; }

        /// <summary>
        /// None is the zero value, so a part built with the parameterless constructor has type
        /// None.
        /// </summary>
        public enum ColorizableParts
        {
            None,
            DictionaryTitle,
            GenderMasculine,
            GenderFeminine,
            GenderNeuter,
            Adjective,
            Indeclinable,
            Verb,
            Pronoun,
            PaintedBackground,
            Tooltip,
            RedirectWord,
            MediumText,
            Italic,
            Bold
        }

        public AttributedPart() { }

        /// <summary>
        /// Length is derived from the two indices, so (4, 10) gives Length 6.
        /// </summary>
        public AttributedPart(int startIndex, int endIndex, ColorizableParts type)
        {
            StartInd = startIndex;
            EndInd = endIndex;
            Length = EndInd - StartInd;
            Type = type;
        }

        /// <summary>
        /// The arguments come in a different order, with the type first, and EndInd is derived:
        /// (Bold, 4, 6) gives EndInd 10, so both constructors keep EndInd equal to StartInd plus
        /// Length.
        /// </summary>
        public AttributedPart(ColorizableParts type, int startIndex, int length)
        {
            StartInd = startIndex;
            Length = length;
            EndInd = StartInd + Length;

            Type = type;
        }
    }
}
