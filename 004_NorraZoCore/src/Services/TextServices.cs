/*
 * Converts Sanskrit text between Devanagari script and a Latin transliteration with diacritics,
 * and also accepts an ASCII input scheme for that transliteration. It renders integers as Roman
 * numerals or Devanagari digits and finds substring ranges. TextVersesService uses these helpers
 * to lay out verses: the Devanagari lines, optional transliteration, matching translation lines
 * and a word list are built either into one plain string with a collection of styled ranges
 * (GetAttributedVerses) or into one HTML block per verse (GetFormattedVersesHtml). In the
 * plain-string path, inline <i>/<b> tags are stripped as text is appended and become ranges whose
 * offsets point into the final string, so parts must be appended in display order. Search-term
 * highlighting runs last, over the finished string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorraZo.Core.Extensions;
using NorraZo.Core.Models;


namespace NorraZo.Core.Services
{
    /// <summary>
    /// Extension methods on char, string and int; they hold no state, and every conversion table is
    /// rebuilt locally on each call.
    /// </summary>
    public static class TextServices
    {
        /// <summary>
        /// True only for characters in the Unicode Devanagari block, U+0900 through U+097F; Latin
        /// letters with diacritics fall outside it.
        /// </summary>
        public static bool IsDevanagari(this char ch)
            => ch >= '\u0900' && ch <= '\u097F';

        /// <summary>
        /// Decides by the first character that is not a space; an all-space string yields the
        /// default '\0', which is outside the block, so the result is false. Only that leading
        /// character is checked, so mixed text counts as Devanagari when it starts with it.
        /// </summary>
        public static bool IsDevanagari(this string text) =>
            !String.IsNullOrEmpty(text) && text.FirstOrDefault(ch => ch != ' ').IsDevanagari();

        /// <summary>
        /// Transliterates one input character at a time, appending to ret. Consonants come out with
        /// an inherent "a", which a following vowel sign or virama then replaces. Example: for
        /// "कि", "क" gives "ka", then "ि" trims the "a" and appends "i", giving "ki"; "क्" gives
        /// "k". Characters not in the tables, such as spaces and punctuation, are copied unchanged.
        /// </summary>
        public static string ToTranscription(this string text)
        {
            // Null, empty or whitespace-only input is returned as is.
            if (string.IsNullOrWhiteSpace(text))
                return text;

            string ret = "";

            // Independent vowels, then consonants; each entry lines up by index with the vowels
            // array below, so both arrays must keep the same order and length.
            string[] fvowels = {
                "अ","आ","इ","ई","उ",
                "ऊ","ए","ऐ","ओ","औ",
                "ऋ","ॠ","ऌ","ॡ",
                "क","ख","ग","घ","ङ",
                "च","छ","ज","झ","ञ",
                "ट","ठ","ड","ढ","ण",
                "त","थ","द","ध","न",
                "प","फ","ब","भ","म",
                "य","र","ल","व","ळ",
                "श","ष","स","ह",
            };

            // Virama first, then the vowel signs; index-aligned with dvowelsI, where the virama
            // maps to an empty string.
            string[] dvowels = {"्",
                "ा","ि","ी","ु",
                "ू","े","ै","ो","ौ",
                "ृ","ॄ","ॢ","ॣ"
            };
            // Visarga, anusvara and the two accent marks are matched one by one; both accent marks
            // become the same acute mark "´", so udatta and anudatta are not told apart in the
            // output.
            string visarga = "ः";
            string udatta = "॑";
            string anudatta = "॒";
            string anuswara = "ं";

            // Each consonant carries a trailing "a", which is the single character the vowel-sign
            // branch removes.
            string[] vowels = {"a","ā","i","ī","u",
                    "ū","e","ai","o","au",
                    "ṛ","ṝ","ḷ","ḹ",
                    "ka","kha","ga","gha","ṅa",
                    "ca","cha","ja","jha","ña",
                    "ṭa","ṭha","ḍa","ḍha","ṇa",
                    "ta","tha","da","dha","na",
                    "pa","pha","ba","bha","ma",
                    "ya","ra","la","va","ļa","śa",
                    "ṣa","sa","ha"};

            string[] dvowelsI = {"","ā","i","ī","u",
                    "ū","e","ai","o","au",
                    "ṛ","ṝ","ḷ","ḹ"
            };

            string visargaIast = "ḥ";
            string uden = "´";
            string anusv = "ṃ";

            for (int i = 0; i < text.Length; i++)
            {
                string cur = text.ElementAt(i).ToString();
                if (fvowels.Contains(cur))
                {
                    int j = Array.IndexOf(fvowels, cur);
                    ret += vowels.ElementAt(j);
                }
                else if (dvowels.Contains(cur))
                {
                    // A sign follows a consonant whose output ends in the inherent "a"; dropping
                    // the last character of ret removes it before the sign's own value (empty for
                    // the virama) is added. The length check covers a sign at the very start of
                    // the text.
                    if (ret.Length > 0)
                        ret = ret.Substring(0, ret.Length - 1);

                    int j = Array.IndexOf(dvowels, cur);
                    ret += dvowelsI.ElementAt(j);
                }
                else if (cur.Equals(visarga))
                    ret += visargaIast;
                else if (cur.Equals(anuswara))
                    ret += anusv;
                else if (cur.Equals(udatta) || cur.Equals(anudatta))
                    ret += uden;
                else
                    ret += cur;
            }

            // Merges a vowel followed by the accent mark into one accented letter, e.g. "a´"
            // becomes "á"; other vowels such as "ā" keep a separate "´".
            ret = ret.Replace("a´", "á").Replace("i´", "í").Replace("u´", "ú").Replace("o´", "ó").Replace("e´", "é");

            return ret;

        }

        /// <summary>
        /// Works in two passes: first each sound becomes an independent vowel or a consonant with
        /// virama, then every virama directly followed by an independent vowel is folded into the
        /// vowel sign. Example: "kī" gives "क्" + "ई", then "्ई" becomes "ी", giving "की"; a final
        /// consonant keeps its virama.
        /// </summary>
        public static string ToDevanagari(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return text;

            // The ASCII scheme is normalised first, and "š" is accepted as a spelling of "ś".
            string tmpString = FromLineTranscriptionToIAST(text).Replace("š", "ś");
            string ret = "";
            // Same order as fvowels below. Because the loop reads one character at a time, the
            // two-letter entries (ai, au, kh and the other aspirates) are reached only through the
            // look-ahead in the loop.
            string[] vowels = {
                    "a","ā","i","ī","u",
                    "ū","e","ai","o","au",
                    "ṛ","ṝ","ḷ","ḹ",
                    "k","kh","g","gh","ṅ",
                    "c","ch","j","jh","ñ",
                    "ṭ","ṭh","ḍ","ḍh","ṇ",
                    "t","th","d","dh","n",
                    "p","ph","b","bh","m",
                    "y","r","l","v","ļ","ś",
                    "ṣ","s","h",
                    "ḥ","ṃ"
            };
            string uden = "´";
            string[] fvowels = {
                "अ","आ","इ","ई","उ",
                "ऊ","ए","ऐ","ओ","औ",
                "ऋ","ॠ","ऌ","ॡ",
                "क्","ख्","ग्","घ्","ङ्",
                "च्","छ्","ज्","झ्","ञ्",
                "ट्","ठ्","ड्","ढ्","ण्",
                "त्","थ्","द्","ध्","न्",
                "प्","फ्","ब्","भ्","म्",
                "य्","र्","ल्","व्", "ळ्","श्",
                "ष्","स्","ह्",
                "ः","ं"
            };
            string anudatta = "॒";
            // Consonants that may take a following "h" to form an aspirate.
            string[] soft = { "k", "g", "c", "j", "ṭ", "ḍ", "t", "d", "p", "b" };

            for (int i = 0; i < tmpString.Length; i++)
            {
                string cur = tmpString.ElementAt(i).ToString();
                if (vowels.Contains(cur))
                {
                    int j = Array.IndexOf(vowels, cur);
                    // A lone "a" followed by "i" or "u" is always read as the diphthong ai or au,
                    // and both characters are consumed.
                    if (cur.Equals("a") && tmpString.Length > i + 1)
                    {
                        string n = tmpString.ElementAt(i + 1).ToString();
                        if (n.Equals("i") || n.Equals("u"))
                        {
                            cur += n;
                            i += 1;
                        }
                    }
                    else if (soft.Contains(cur) && tmpString.Length > i + 1)
                    {
                        string n = tmpString.ElementAt(i + 1).ToString();
                        if (n.Equals("h"))
                        {
                            cur += n;
                            i += 1;
                        }
                    }
                    // The index is looked up again because cur may now hold two letters.
                    j = Array.IndexOf(vowels, cur);
                    ret += fvowels.ElementAt(j);
                }
                else if (cur.Equals(uden))
                    ret += anudatta;
                else
                    ret += cur;
            }

            // fv and dv are index-aligned; "अ" maps to an empty string, so virama + "अ" simply
            // vanishes, leaving the consonant with its inherent vowel.
            string[] fv = { "अ","आ","इ","ई","उ",
                    "ऊ","ए","ऐ","ओ","औ",
                    "ऋ","ॠ","ऌ","ॡ"
            };
            string[] dv = { "","ा","ि","ी","ु",
                    "ू","े","ै","ो","ौ",
                    "ृ","ॄ","ॢ","ॣ"
            };
            
            // Each pair is replaced across the whole string, e.g. "क्" + "अ" becomes "क" and "क्"
            // + "इ" becomes "कि".
            for (int i = 0; i < fv.Count(); i++)
                ret = ret.Replace("्" + fv[i], dv[i]);

            return ret;
        }

        /// <summary>
        /// Maps the ASCII scheme to diacritic letters by replacing each sequence across the whole
        /// string, in array order. The order matters: ".rr" and ".ll" come before ".r" and ".l", so
        /// ".rr" becomes "ṝ" rather than "ṛ" followed by "r". Example: "k.r.s.naa" becomes "kṛṣṇā".
        /// Text already in diacritic form passes through unchanged unless it holds these sequences;
        /// a plain "f" or "z", for instance, still becomes "ṅ" or "ś".
        /// </summary>
        public static string FromLineTranscriptionToIAST(this string text)
        {
            // longs and long_replace are index-aligned.
            string[] longs = {
                "aa","ii","uu",".rr",".r",".ll",".l","f",".t",".d",".n","~n",".m",".s","z",".h"
            };
            string[] long_replace = { "ā","ī","ū","ṝ","ṛ","ḹ","ḷ","ṅ","ṭ","ḍ","ṇ","ñ","ṃ","ṣ","ś","ḥ" };

            for (int i = 0; i < longs.Length; i++)
                text = text.Replace(longs[i], long_replace[i]);

            return text;
        }

        /// <summary>
        /// Greedy conversion. The first loop walks the values from 1000 down, recording how many
        /// times each fits and keeping the remainder. The second loop writes each symbol that many
        /// times in the same descending order. Example: 1994 gives M (rest 994), CM (94), XC (4),
        /// IV, so "MCMXCIV". Zero and negative numbers give an empty string, and 4000 or more
        /// repeats "M".
        /// </summary>
        public static string ToRomanNumber(this int num)
        {
            string[] romanNumbers = { "I", "IV", "V", "IX", "X", "XL", "L", "XC", "C", "CD", "D", "CM", "M" };
            int[] numbers = { 1, 4, 5, 9, 10, 40, 50, 90, 100, 400, 500, 900, 1000 };
            string returnValue = "";
            int tNumber = num;
            // Per-symbol counts, index-aligned with numbers and romanNumbers.
            int[] tNumbers = new int[numbers.Length];
            for (int i = numbers.Length - 1; i >= 0; i--)
            {
                if (tNumber / numbers[i] > 0)
                {
                    tNumbers[i] = tNumber / numbers[i];
                    tNumber = tNumber % numbers[i];
                }
            }

            for (int i = numbers.Length - 1; i >= 0; i--)
            {
                for (int j = 0; j < tNumbers[i]; j++)
                    returnValue = returnValue + romanNumbers[i];
            }

            return returnValue;
        }

        /// <summary>
        /// Finds every non-overlapping occurrence of each value from startIndex on and maps the
        /// start index of the part to mark to its exclusive end. Some values are trimmed: "mf(" and
        /// "mfn(" lose their final parenthesis, ")n." loses its leading one, and a value starting
        /// with "(" is marked without it, and also without a closing ")" if it ends in one.
        /// Example: "(ab)" in "x (ab)" is found at 2 and gives 3 → 5, covering "ab". If a start is
        /// already recorded, the earlier entry wins.
        /// </summary>
        public static Dictionary<int, int> AllIndexesOf(this string str, int startIndex, params string[] values)
        {
            var indexes = new Dictionary<int, int>();
            foreach (string value in values)
            {
                // An empty value would match at every position, so it is rejected with an
                // exception.
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentException("the string to find may not be empty", "value");
                int index = startIndex;
                while (true)
                {
                    index = str.IndexOf(value, index);
                    if (index == -1)
                        break;

                    if (value.Equals("mf(") && !indexes.Any(i => i.Key.Equals(index)))
                        indexes.Add(index, index + value.Length - 1);
                    else if (value.Equals("mfn(") && !indexes.Any(i => i.Key.Equals(index)))
                        indexes.Add(index, index + value.Length - 1);
                    else if (value.Equals(")n.") && !indexes.Any(i => i.Key.Equals(index + 1)))
                        indexes.Add(index + 1, index + value.Length);
                    else if (value.StartsWith("(") && !indexes.Any(i => i.Key == index))
                    {
                        if (value.EndsWith(")"))
                            indexes.Add(index + 1, index + value.Length - 1);
                        else indexes.Add(index + 1, index + value.Length);
                    }
                    else if (!indexes.Any(i => i.Key == index))
                        indexes.Add(index, index + value.Length);
                    // The search resumes after the whole match, so overlapping occurrences of the
                    // same value are not reported.
                    index += value.Length;
                }
            }
            return indexes;
        }

        /// <summary>
        /// Returns the independent vowel for a dependent vowel sign, e.g. "ि" gives "इ"; any other
        /// character, including the virama, comes back unchanged.
        /// </summary>
        public static char GetFullVowel(this char diacritic)
        {
            switch (diacritic)
            {
                case 'ा':
                    return 'आ';
                case 'ि':
                    return 'इ';
                case 'ी':
                    return 'ई';
                case 'ु':
                    return 'उ';
                case 'ू':
                    return 'ऊ';
                case 'े':
                    return 'ए';
                case 'ै':
                    return 'ऐ';
                case 'ो':
                    return 'ओ';
                case 'ौ':
                    return 'औ';
                case 'ृ':
                    return 'ऋ';
                case 'ॄ':
                    return 'ॠ';
                case 'ॢ':
                    return 'ऌ';
                case 'ॣ':
                    return 'ॡ';
                default:
                    return diacritic;
            }
        }

        /// <summary>
        /// Writes the decimal digits with Devanagari digits, e.g. 105 gives "१०५". For a negative
        /// number "-" is added first, and the minus sign in the ToString output matches no case and
        /// is skipped, so -12 gives "-१२".
        /// </summary>
        public static string ToSanskritNumber(this int number)
        {
            string ret = "";
            if (number < 0)
                ret += "-";

            string num = number.ToString();

            for (int i = 0; i < num.Length; i++)
                switch (num[i])
                {
                    case '0':
                        ret += "०";
                        break;
                    case '1':
                        ret += "१";
                        break;
                    case '2':
                        ret += "२";
                        break;
                    case '3':
                        ret += "३";
                        break;
                    case '4':
                        ret += "४";
                        break;
                    case '5':
                        ret += "५";
                        break;
                    case '6':
                        ret += "६";
                        break;
                    case '7':
                        ret += "७";
                        break;
                    case '8':
                        ret += "८";
                        break;
                    case '9':
                        ret += "९";
                        break;
                }

            return ret;
        }
    }

    /// <summary>
    /// Lays out verses for display; it has no fields, and each method works only on its arguments.
    /// </summary>
    public class TextVersesService
    {
        /// <summary>
        /// Builds one plain string for a chapter and its verses, together with styling ranges that
        /// point into it. Each verse line is followed by its transliteration and by line j of every
        /// translation, so translation lines pair with verse lines by position. Blank lines are
        /// dropped by the splits before this pairing.
        /// </summary>
        public AttributedVerses GetAttributedVerses(string chapter, IEnumerable<TextVerse> verses, string highlightedText, bool showDevaVerse = true, bool showIastVerse = false, bool showWords = true)
        {
            var r = new AttributedVerses();
            // Parts are separated by a blank line.
            var newLine = "\n\n";

            string retText = "";
            ObservableCollection<AttributedPart> attr = new ObservableCollection<AttributedPart>();

            AppendAttributedPart(ref retText, chapter, attr, AttributedPart.ColorizableParts.DictionaryTitle);

            // With null or no verses, only the title is emitted.
            if (verses != null && verses.Count() > 0)
            {
                AppendAttributedPart(ref retText, newLine, attr, AttributedPart.ColorizableParts.None);
                foreach (TextVerse verse in verses)
                {
                    string[] t = verse.Text.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < t.Length; j++)
                    {
                        string line = t[j];
                        if (showDevaVerse)
                            AppendAttributedPart(ref retText, line + newLine, attr, AttributedPart.ColorizableParts.Bold);
                        if (showIastVerse)
                            AppendAttributedPart(ref retText, line.ToTranscription() + newLine, attr, AttributedPart.ColorizableParts.None);

                        if (verse.Translations?.Count() > 0)
                        {
                            foreach (TextVerseTranslation tvt in verse.Translations)
                            {
                                string[] tr = tvt.Translation.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                                // A translation with fewer lines than the verse adds nothing for
                                // the extra lines.
                                if (tr.Length > j)
                                    AppendAttributedPart(ref retText, tr[j].Replace("<br>", "\n") + newLine, attr, AttributedPart.ColorizableParts.None);
                            }
                        }
                    }

                    if (verse.Words?.Count() > 0 && showWords)
                    {
                        AppendAttributedPart(ref retText, "Words:" + newLine, attr, AttributedPart.ColorizableParts.None);

                        // One line per word: "form > title", or the title alone when there is no
                        // form name.
                        string words = String.Join("\n",
                            verse.Words.Select(
                                word =>
                                {
                                    string s = word.WordFormName ?? "";
                                    if (!String.IsNullOrEmpty(s))
                                        s += " > ";
                                    s += word.WordTitleName;
                                    return s;
                                }
                                ));
                        AppendAttributedPart(ref retText, words + newLine, attr, AttributedPart.ColorizableParts.None);
                    }

                    AppendAttributedPart(ref retText, newLine, attr, AttributedPart.ColorizableParts.None);
                }
            }

            // Runs on lowercased copies so the match ignores case, and the resulting ranges are
            // offsets into retText; it comes last so that all text is already in place.
            if (!string.IsNullOrWhiteSpace(highlightedText))
                AddHighlightedWordAttributes(retText.ToLower(), highlightedText.ToLower(), 0, attr);

            r.Text = retText;
            r.Attributes = attr;
            return r;
        }

        /// <summary>
        /// Returns one HTML fragment per verse, in input order, each wrapped in a centred div.
        /// Unlike GetAttributedVerses, translations are split keeping empty entries, so translation
        /// line i stays paired with verse line i even when a translation has blank lines; blank
        /// pieces are then skipped in the output. selectedTranslations maps a translation id to
        /// styling whose text colour, when set, is applied to that translation's paragraphs.
        /// </summary>
        public List<string> GetFormattedVersesHtml(IEnumerable<TextVerse> textVerses, string highlightedText, bool showDevaVerse = true, bool showIastVerse = false, bool showWords = true, Dictionary<int, TextTranslationStyling> selectedTranslations = null)
        {
            var l = new List<string>();

            foreach (TextVerse verse in textVerses)
            {
                var newLine = "<br><br>";
                var br = "<br>";
                var secondaryStyle = "font-weight: bold;";
                var pTag = "<p style=\"{0}\">";
                var end = "</p>";
                string ret = "<div style=\"font-size:16px;text-align:center;font-size:22px \">";
                var ts = verse.Text.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < ts.Length; i++)
                {
                    var t = ts[i];
                    if (showDevaVerse)
                        ret += ApplyCssStyle(pTag, secondaryStyle) + t + end;
                    if (showIastVerse)
                        ret += ApplyCssStyle(pTag) + t.ToTranscription() + end;
                    if (verse.Translations?.Count() > 0)
                    {
                        var isTranslationAdded = false;
                        foreach (TextVerseTranslation tvs in verse.Translations)
                        {
                            // A translation with no entry in selectedTranslations, or any
                            // translation when it is null, gets no style.
                            TextTranslationStyling styling = selectedTranslations != null && selectedTranslations.ContainsKey(tvs.TranslationId) ? selectedTranslations[tvs.TranslationId] : null;
                            var tr = tvs.Translation.Split(new[] { "\n" }, StringSplitOptions.None);
                            if (tr.Length > i)
                            {
                                var s = tr[i].Replace("<br>", br);
                                var style = !string.IsNullOrEmpty(styling?.TextColor) ? GetTextColorStyle(styling.TextColor) : "";
                                if (!String.IsNullOrEmpty(s))
                                {
                                    ret += ApplyCssStyle(pTag, style) + s + end;
                                    isTranslationAdded = true;
                                }
                            }
                        }
                        // A line break follows a verse line's translations only when at least one
                        // was written.
                        if (isTranslationAdded)
                            ret += br;
                    }
                }

                if (verse.Words?.Count() > 0 && showWords)
                {
                    ret += "Words:" + newLine;

                    var words = String.Join(br,
                        verse.Words.Select(
                            word =>
                            {
                                var s = word.WordFormName ?? "";
                                if (!String.IsNullOrEmpty(s))
                                    s += " > ";
                                s += word.WordTitleName;
                                return s;
                            }
                            ));
                    ret += words + newLine;
                }

                // Trailing "<br>" tags are trimmed so the block does not end in empty space;
                // earlier breaks remain.
                while (ret.EndsWith(br))
                    ret = ret.Remove(ret.Length - br.Length);

                ret += "</div>";
                l.Add(ret);
            }

            return l;

        }

        /// <summary>
        /// Fills the {0} placeholder of a format string such as pTag with the styles joined without
        /// a separator; with no styles the attribute is empty, as in &lt;p style=""&gt;.
        /// </summary>
        private string ApplyCssStyle(string text, params string[] styles)
        {
            return String.Format(text, String.Join("", styles));
        }

        /// <summary>
        /// Builds a CSS color declaration; hexColor is inserted as given.
        /// </summary>
        private string GetTextColorStyle(string hexColor) => String.Format("color: {0};", hexColor);

        /// <summary>
        /// Strips &lt;i&gt;/&lt;b&gt; tags from extraText and records their ranges, shifted by the
        /// current text length. It then appends the stripped text and, unless type is None, adds a
        /// range covering the whole appended part. Because offsets come from text.Length, parts
        /// must be appended in order and text must not change in between. Nothing happens when text
        /// is null or extraText is null or empty.
        /// </summary>
        private static void AppendAttributedPart(ref string text, string extraText, ObservableCollection<AttributedPart> attributes, AttributedPart.ColorizableParts type)
        {
            if (text != null && !string.IsNullOrEmpty(extraText))
            {
                var pos = text.Length;
                ApplyTextStyleAttributes(ref extraText, attributes, pos);
                text += extraText;
                if (type != AttributedPart.ColorizableParts.None)
                    attributes.Add(new AttributedPart(type, pos, extraText.Length));
            }
        }

        /// <summary>
        /// Removes italic and bold tags, in either case, one at a time, using the result of
        /// IndexOfAnyIndCount with its key as the start and its value as the length. An opening tag
        /// remembers where its content starts in the stripped text, and the closing tag's position,
        /// taken after the earlier removals, gives the length. Example: in
        /// "a&lt;b&gt;bc&lt;/b&gt;", &lt;b&gt; is removed at 1, then &lt;/b&gt; is found at 3 in
        /// "abc&lt;/b&gt;", adding a bold range at offset + 1 with length 2. A closing tag with no
        /// open tag adds nothing.
        /// </summary>
        private static void ApplyTextStyleAttributes(ref string text, ObservableCollection<AttributedPart> attributes, int extraTextPosition = 0)
        {
            int mI = -1, mB = -1, attributePosition;

            while (text.ContainsAny(new[] { "<i>", "<b>", "</i>", "</b>", "<I>", "<B>", "</I>", "</B>" }))
            {
                var i = text.IndexOfAnyIndCount(new[] { "<i>", "<b>", "</i>", "</b>", "<I>", "<B>", "</I>", "</B>" });
                if (i.Key != -1)
                {
                    switch (text.Substring(i.Key, i.Value))
                    {
                        case "<i>":
                        case "<I>":
                            mI = i.Key;
                            text = text.Remove(i.Key, i.Value);
                            continue;
                        case "<b>":
                        case "<B>":
                            mB = i.Key;
                            text = text.Remove(i.Key, i.Value);
                            continue;

                        case "</i>":
                        case "</I>":
                            attributePosition = extraTextPosition + mI;
                            if (mI != -1)
                                attributes.Add(new AttributedPart(AttributedPart.ColorizableParts.Italic,
                                        attributePosition, i.Key - mI));
                            mI = -1;
                            text = text.Remove(i.Key, i.Value);
                            continue;
                        case "</b>":
                        case "</B>":
                            attributePosition = extraTextPosition + mB;
                            if (mB != -1)
                            {
                                attributes.Add(new AttributedPart(AttributedPart.ColorizableParts.Bold, attributePosition, i.Key - mB));
                            }
                            mB = -1;
                            text = text.Remove(i.Key, i.Value);
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a painted-background range for each match of word from startIndex on, computed on
        /// the text passed in, which the caller lowercases. A word beginning with "(" is
        /// highlighted without that parenthesis, following AllIndexesOf's rules.
        /// </summary>
        private static void AddHighlightedWordAttributes(string text, string word, int startIndex, ObservableCollection<AttributedPart> attr)
        {
            if (!String.IsNullOrWhiteSpace(word))
            {
                var val = AllIndexesOf(text, startIndex, new[] { word });
                foreach (KeyValuePair<int, int> kvp in val)
                    attr.Add(new AttributedPart(AttributedPart.ColorizableParts.PaintedBackground, kvp.Key, kvp.Value - kvp.Key));
            }
        }

        /// <summary>
        /// Same matching rules as TextServices.AllIndexesOf. It maps each match's start to its
        /// exclusive end, trims parentheses for "(...)", "mf(", "mfn(" and ")n.", lets the earlier
        /// entry win on a repeated start, and searches each value without overlap.
        /// </summary>
        public static Dictionary<int, int> AllIndexesOf(string str, int startIndex, params string[] values)
        {
            var indexes = new Dictionary<int, int>();
            foreach (string value in values)
            {
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentException("the string to find may not be empty", "value");
                int index = startIndex;
                while (true)
                {
                    index = str.IndexOf(value, index);
                    if (index == -1)
                        break;

                    if (value.Equals("mf(") && !indexes.Any(i => i.Key.Equals(index)))
                        indexes.Add(index, index + value.Length - 1);
                    else if (value.Equals("mfn(") && !indexes.Any(i => i.Key.Equals(index)))
                        indexes.Add(index, index + value.Length - 1);
                    else if (value.Equals(")n.") && !indexes.Any(i => i.Key.Equals(index + 1)))
                        indexes.Add(index + 1, index + value.Length);
                    else if (value.StartsWith("(") && !indexes.Any(i => i.Key == index))
                    {
                        if (value.EndsWith(")"))
                            indexes.Add(index + 1, index + value.Length - 1);
                        else indexes.Add(index + 1, index + value.Length);
                    }
                    else if (!indexes.Any(i => i.Key == index))
                        indexes.Add(index, index + value.Length);
                    index += value.Length;
                }
            }
            return indexes;
        }
    }
}
