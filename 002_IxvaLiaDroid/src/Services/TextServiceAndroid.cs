/*
 * Turns dictionary text into styled Android spans. GetColoredBaseForm colors a headword form's
 * base word and its gender and part-of-speech letters, and italicizes number and derivation
 * labels. Italicize and Boldize turn <i> and <b> tag pairs into spans and remove the tags.
 * SetColoredArticle colors grammatical abbreviations in an entry, passes it to SetClickableSpans
 * to make source abbreviations and verb classes tappable, and then highlights a searched word.
 * Every method finds its text through AllIndexesOf, which maps each match's start index to its
 * exclusive end index; the first pattern that claims a start index keeps it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using IxvaLia.Droid.Pages;

namespace IxvaLia.Droid.Services
{
    public static class TextServiceAndroid
    {
        /// <summary>
        /// Builds a fresh builder over the form and layers color spans on it: the base word, then
        /// single-letter markers for adjective, masculine, neuter and feminine, then italics for
        /// labels such as "Sing." or "Desid.". Overlapping spans are all kept on the builder.
        /// </summary>
        internal static SpannableStringBuilder GetColoredBaseForm(string form, bool baseWordFirst)
        {
            // Every index below is found in formNoAccent but applied to the builder made from
            // form, so the two stay aligned only while this replacement swaps one character for
            // one character.
            var formNoAccent = form.Replace("ǹ", "n");
            var spannableString = new SpannableStringBuilder(form);
            // When the base word comes first, it is the part before the first space; otherwise it
            // is the part after the last space, from that space to the end. A form with no space
            // is the base word as a whole.
            if (baseWordFirst)
            {
                var spaceIndex = formNoAccent.IndexOf(' ');
                spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.BaseFormsLinkColor), 0, spaceIndex == -1 ? formNoAccent.Length : spaceIndex, SpanTypes.ExclusiveExclusive);
            }
            else
            {
                var spaceIndex = formNoAccent.LastIndexOf(' ');
                spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.BaseFormsLinkColor), Math.Max(spaceIndex, 0), formNoAccent.Length, SpanTypes.ExclusiveExclusive);
            }
            //Adjective
            var adjIndexes = AllIndexesOf(formNoAccent, " a,", " a ");
            // A marker at the very start has no leading space, so AllIndexesOf cannot find it and
            // it is added by hand as key 0.
            if (formNoAccent.StartsWith("a ") || formNoAccent.StartsWith("a, "))
                adjIndexes.Add(0, 1);
            if (adjIndexes != null && adjIndexes.Count > 0)
            {
                foreach (var indexAdjPair in adjIndexes)
                {
                    // A match found with a leading space starts at that space, so Key to Key+2
                    // colors the space and the letter and leaves out the comma or trailing space.
                    // For " a," at 4 the span is 4..6. The start-of-string case colors only the
                    // letter at 0..1.
                    if (indexAdjPair.Key != 0)
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.AdjectiveColor), indexAdjPair.Key, indexAdjPair.Key + 2, SpanTypes.ExclusiveExclusive);
                    else
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.AdjectiveColor), indexAdjPair.Key, indexAdjPair.Key + 1, SpanTypes.ExclusiveExclusive);
                }
            }
            //Masculine
            var mascIndexes = AllIndexesOf(formNoAccent, " m,", " m ");
            if (formNoAccent.StartsWith("m, ") || formNoAccent.StartsWith("m "))
                mascIndexes.Add(0, 1);
            if (mascIndexes != null && mascIndexes.Count > 0)
            {
                foreach (var indexMascPair in mascIndexes)
                {
                    if (indexMascPair.Key != 0)
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.MasculineColor), indexMascPair.Key, indexMascPair.Key + 2, SpanTypes.ExclusiveExclusive);
                    else
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.MasculineColor), indexMascPair.Key, indexMascPair.Key + 1, SpanTypes.ExclusiveExclusive);
                }
            }
            //Neuter
            var neutIndexes = AllIndexesOf(formNoAccent, " n,", " n ");
            if (formNoAccent.StartsWith("n, ") || formNoAccent.StartsWith("n "))
                neutIndexes.Add(0, 1);
            if (neutIndexes != null && neutIndexes.Count > 0)
            {
                foreach (var indexNeutPair in neutIndexes)
                {
                    if (indexNeutPair.Key != 0)
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.NeuterColor), indexNeutPair.Key, indexNeutPair.Key + 2, SpanTypes.ExclusiveExclusive);
                    else
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.NeuterColor), indexNeutPair.Key, indexNeutPair.Key + 1, SpanTypes.ExclusiveExclusive);
                }
            }
            //Feminine
            var femIndexes = AllIndexesOf(formNoAccent, " f,", " f ");
            if (formNoAccent.StartsWith("f, ") || formNoAccent.StartsWith("f "))
                femIndexes.Add(0, 1);
            if (femIndexes != null && femIndexes.Count > 0)
            {
                foreach (var indexFemPair in femIndexes)
                {
                    if (indexFemPair.Key != 0)
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.FeminineColor), indexFemPair.Key, indexFemPair.Key + 2, SpanTypes.ExclusiveExclusive);
                    else
                        spannableString.SetSpan(new ForegroundColorSpan(Designer.Theme.FeminineColor), indexFemPair.Key, indexFemPair.Key + 1, SpanTypes.ExclusiveExclusive);
                }
            }
            // These spans use the match's own end, so the whole label is italicized. For "Dual" at
            // 7 the span is 7..11.
            var numIndexes = AllIndexesOf(formNoAccent, "Sing.", "Dual", "Pl.", "Caus.", "Int.", "Desid.");
            foreach (var indexNumPair in numIndexes)
            {
                spannableString.SetSpan(new StyleSpan(TypefaceStyle.Italic), indexNumPair.Key, indexNumPair.Value, SpanTypes.ExclusiveExclusive);
            }
            return spannableString;
        }

        /// <summary>
        /// Pairs the i-th "&lt;i&gt;" with the i-th "&lt;/i&gt;" in the order they were found and
        /// italicizes from the opening tag's start to the closing tag's start. It then deletes the
        /// tags so that only the styled text remains. Text without "&lt;i&gt;" is returned
        /// unchanged.
        /// </summary>
        public static SpannableString Italicize(this SpannableString text)
        {
            var rawString = text.ToString();
            if (!rawString.Contains("<i>"))
                return text;
            // The spans and deletions go on a builder copy, because SpannableString cannot change
            // its characters. The result is wrapped back into a new SpannableString.
            var formattedText = new SpannableStringBuilder(text);
            var itIndexesStart = AllIndexesOf(rawString, "<i>");
            var itIndexesEnd = AllIndexesOf(rawString, "</i>");
            // An opening tag with no matching closing tag gets no span, but it is still deleted
            // below.
            for (var i = 0; i < itIndexesStart.Count; i++)
            {
                if (itIndexesEnd.Count > i)
                    formattedText.SetSpan(new StyleSpan(TypefaceStyle.Italic), itIndexesStart.ElementAt(i).Key, itIndexesEnd.ElementAt(i).Key, SpanTypes.Composing);
            }
            // Tags are deleted from the highest position down, so each deletion leaves earlier
            // positions unchanged. The builder moves span ends as text is removed. For "a <i>b</i>
            // c" the span 2..6 becomes 2..3 over "b" once "</i>" (6..10) and then "<i>" (2..5) are
            // removed.
            var allIt = new List<int>();
            allIt.AddRange(itIndexesStart.Select(i => i.Key));
            allIt.AddRange(itIndexesEnd.Select(i => i.Key));
            allIt.Sort();
            for (var j = allIt.Count - 1; j >= 0; j--)
            {
                var pos = allIt[j];
                // A '/' right after the '<' marks a four-character closing tag; anything else is
                // treated as a three-character opening tag.
                var nextChar = formattedText.ElementAt(pos + 1);
                System.Console.WriteLine(nextChar);
                if (nextChar.Equals('/'))
                    formattedText.Delete(pos, pos + 4);
                else
                    formattedText.Delete(pos, pos + 3);
            }
            return new SpannableString(formattedText);
        }

        /// <summary>
        /// Works like Italicize, but for "&lt;b&gt;" and "&lt;/b&gt;" and with bold spans: pairs in
        /// order found, tags deleted from last to first, and text without "&lt;b&gt;" returned
        /// unchanged.
        /// </summary>
        public static SpannableString Boldize(this SpannableString text)
        {
            var rawString = text.ToString();
            if (!rawString.Contains("<b>"))
                return text;
            var formattedText = new SpannableStringBuilder(text);
            var boldIndexesStart = AllIndexesOf(rawString, "<b>");
            var boldIndexesEnd = AllIndexesOf(rawString, "</b>");
            for (var i = 0; i < boldIndexesStart.Count; i++)
            {
                if (boldIndexesEnd.Count > i)
                    formattedText.SetSpan(new StyleSpan(TypefaceStyle.Bold), boldIndexesStart.ElementAt(i).Key, boldIndexesEnd.ElementAt(i).Key, SpanTypes.Composing);
            }
            var allBold = new List<int>();
            allBold.AddRange(boldIndexesStart.Select(i => i.Key));
            allBold.AddRange(boldIndexesEnd.Select(i => i.Key));
            allBold.Sort();
            for (var j = allBold.Count - 1; j >= 0; j--)
            {
                var pos = allBold[j];
                var nextChar = formattedText.ElementAt(pos + 1);
                System.Console.WriteLine(nextChar);
                if (nextChar.Equals('/'))
                    formattedText.Delete(pos, pos + 4);
                else
                    formattedText.Delete(pos, pos + 3);
            }
            return new SpannableString(formattedText);
        }

        /// <summary>
        /// Adds spans to formattedText itself and returns it. It runs six passes: masculine,
        /// feminine, neuter, adjective, indeclinable and pronoun. Each pass builds a start-to-end
        /// map for its abbreviations and paints them in that category's color. The dictionary
        /// chooses the neuter and pronoun patterns. Spans from later passes are added on top of
        /// earlier ones.
        /// </summary>
        public static SpannableString SetColoredArticle(this SpannableString formattedText, Context context, SanDictionaries dictionary, string searchedWord = null)
        {
            var text = formattedText.ToString();
            Dictionary<int, int> indexes = null;
            var color = Color.OrangeRed;
            // Each case only fills indexes and color; the shared loop at the end of the body
            // applies them. A case that leaves indexes alone would repaint the previous pass's
            // matches.
            for (int colorInt = 1; colorInt <= 6; colorInt++)
            {
                switch (colorInt)
                {
                    case 1:
                        //Masculine
                        indexes = AllIndexesOf(text, "\nm.", " m.", " м.", " ч.", "!%breakUp", "!StartVerbTranslations");
                        // Patterns with a leading space or newline color that character too. A
                        // bare abbreviation at offset 0 is added by hand, and the Any check keeps
                        // Add from throwing on a duplicate key.
                        if ((text.StartsWith("m.") || text.StartsWith("м.") || text.StartsWith("ч.")) && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 2);
                        else if ((text.StartsWith("mn.") || text.StartsWith("mf.")) && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 1);
                        // For "\nmn." only the "m" after the newline is colored masculine here.
                        // The neuter pass colors the "n." that follows.
                        foreach (var cs in AllIndexesOf(text, "\nmn."))
                        {
                            if (!indexes.Any(j => j.Key.Equals(cs.Key)))
                                indexes.Add(cs.Key + 1, cs.Key + 2);
                        }
                        // Combined "mf." entries are split between two passes. With "\nmf. " at
                        // 10, this pass colors "m" at 11..12 and the feminine pass colors "f." at
                        // 12..14.
                        foreach (var cs in AllIndexesOf(text, "\nmf. "))
                        {
                            if (!indexes.Any(j => j.Key.Equals(cs.Key + 1)))
                                indexes.Add(cs.Key + 1, cs.Key + 2);
                        }
                        color = Designer.Theme.MasculineColor;
                        break;
                    case 2:
                        //Feminine
                        indexes = AllIndexesOf(text, "\nf.", " f.", " ж.");
                        if ((text.StartsWith("f.") || text.StartsWith("ж.")) && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 2);
                        else if ((text.StartsWith("f(")) && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 1);
                        else if ((text.StartsWith("mf.")) && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(1, 3);
                        foreach (var cs in AllIndexesOf(text, "\nmf. "))
                        {
                            if (!indexes.Any(j => j.Key.Equals(cs.Key + 2)))
                                indexes.Add(cs.Key + 2, cs.Key + 4);
                        }
                        color = Designer.Theme.FeminineColor;
                        break;
                    case 3:
                        //Neuter
                        if (dictionary != SanDictionaries.OBR)
                        {
                            // The OBR dictionary marks neuter as "nt.", so it gets its own pattern
                            // set in the branch below.
                            indexes = AllIndexesOf(text, "\nn.", " n.", " с.", " ср.");

                            if (text.StartsWith("n.") || text.StartsWith("с."))
                                indexes.Add(0, 2);
                            else if ((text.StartsWith("ср.")) && !indexes.Any(i => i.Key.Equals(0)))
                                indexes.Add(0, 3);
                            else if ((text.StartsWith("mn.")) && !indexes.Any(i => i.Key.Equals(1)))
                                indexes.Add(1, 3);

                            foreach (var cs in AllIndexesOf(text, "\nmn."))
                            {
                                if (!indexes.Any(j => j.Key.Equals(cs.Key)))
                                    indexes.Add(cs.Key + 2, cs.Key + 4);
                            }
                        }
                        else if (dictionary == SanDictionaries.OBR)
                        {
                            indexes = AllIndexesOf(text, " nt.", "\nnt.");
                            if (text.StartsWith("nt.") && !indexes.Any(i => i.Key.Equals(0)))
                                indexes.Add(0, 3);
                        }
                        color = Designer.Theme.NeuterColor;
                        break;
                    // AllIndexesOf trims "mf(" and "mfn(" before the parenthesis and starts ")n."
                    // after it, so only the letters are colored. For "mf(" at 3 the span is 3..5.
                    case 4:
                        //Adjective
                        indexes = AllIndexesOf(text, "mfn.", "a. v.", " a.", "\na.", "adj.", " p. p. ", " pp. ", "ppp. ", "mf(", ")n.", "mfn(", "прикм.", "прил.");
                        if (text.StartsWith("a.") && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 2);
                        else if (text.StartsWith("p. p.") && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 5);
                        else if (text.StartsWith("pp.") && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 4);
                        color = Designer.Theme.AdjectiveColor;
                        break;
                    case 5:
                        //Indeclinable
                        indexes = AllIndexesOf(text, "\nind.", " ind.\n", " ind.", " ad. ", "adverb ", "adv.", " abs.");
                        if (text.StartsWith("ind. ") && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 4);
                        else if (text.StartsWith("ad. ") && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 3);
                        else if (text.StartsWith("abs. ") && !indexes.Any(i => i.Key.Equals(0)))
                            indexes.Add(0, 4);
                        color = Designer.Theme.IndeclinableColor;
                        break;
                    case 6:
                        //Pronoun   
                        if (dictionary == SanDictionaries.MW)
                        {
                            // The MW dictionary uses "pn." for pronouns. The others are searched
                            // for "pron." and "prn.".
                            indexes = AllIndexesOf(text, " pn.");
                            if (text.StartsWith("pn."))
                                indexes.Add(0, 3);
                        }
                        else
                            indexes = AllIndexesOf(text, "pron.", "prn.");
                        color = Designer.Theme.PronounColor;
                        break;
                }
                // InclusiveExclusive means text inserted at a span's start takes on the color, and
                // text at its end does not.
                foreach (var indexLengthPair in indexes)
                {
                    formattedText.SetSpan(new ForegroundColorSpan(color), indexLengthPair.Key, indexLengthPair.Value, SpanTypes.InclusiveExclusive);
                }
            }
            // SetClickableSpans adds spans to the object it receives and returns that same object,
            // so the cast back to SpannableString holds.
            formattedText = (SpannableString)SetClickableSpans(formattedText, context, dictionary);

            if (!string.IsNullOrEmpty(searchedWord))
            {
                indexes.Clear();
                // The search runs on a lowercased, diacritic-replaced copy, but its indexes are
                // applied to the original text. The match positions therefore line up only where
                // that replacement keeps each character at its place.
                indexes = AllIndexesOf(Core.Services.TextService.ReplaceDiacritics(text.ToLower()), searchedWord.ToLower());
                color = Designer.Theme.SearchedWordBackground;
                foreach (var indexLengthPair in indexes)
                {
                    var curIndexEnd = indexLengthPair.Value;
                    // The two Devanagari signs written out here are added in front of the shared
                    // devaDiacritics list to build the set of marks that may follow a match.
                    var diacritics = new char[Core.Services.TextService.devaDiacritics.Length + 2];
                    diacritics[0] = 'ः';
                    diacritics[1] = 'ं';
                    Core.Services.TextService.devaDiacritics.CopyTo(diacritics, 2);
                    // Stretches the highlight over any run of these marks right after the match,
                    // so a sign attached to the last letter is included. If a match ends at 5 and
                    // text[5] is one of the marks, the end becomes 6.
                    while (curIndexEnd < text.Length && diacritics.Any(i => text[curIndexEnd].Equals(i)))
                    {
                        curIndexEnd++;
                    }
                    formattedText.SetSpan(new BackgroundColorSpan(color), indexLengthPair.Key, curIndexEnd, SpanTypes.InclusiveExclusive);
                }
            }
            return formattedText;
        }

        /// <summary>
        /// Adds tappable spans in two groups. Source and grammar abbreviations open a tip through
        /// ShowTip, and verb-class labels call OnVerbClassClicked. Both handlers are wired on
        /// context cast to WordPageOld, so whenever a span is created the context must be that
        /// page, or the handler subscription throws.
        /// </summary>
        public static ISpannable SetClickableSpans(ISpannable formattedText, Context context, SanDictionaries dictionary)
        {
            var originalString = formattedText.ToString();
            // Patterns with a leading space keep that space inside the span. Patterns beginning
            // with "(" start one character later, as AllIndexesOf handles them.
            var artIndexes = AllIndexesOf(originalString, " AV.", " A.V.", " АВ.", "Ācār.", "Ācāranirṇ.", " Ait.", "AitĀr.", "AitBr.", "AitUp.", "Ānand.", "Āpast.Šr.", "Āpast.", " Ār.", "Āp.", "ĀpGṛ.", "ĀpŠr.", "ĀŠvŠr.", " Bg.", "Bhāg.", "Bhar.", "Bhartṛ.", "BhP.", "BṛĀrUP.", "BṛĀrUp.", "(C.", " C.", "(К.", " К.", " Cat.", "-Caus.", "Caus.", " caus.", "Chāṇ.", "Cāṇ.", "Ch. Up.", "ChUP.", "ChUp.", "-Comp.", "InCompound\n\n", "Dašar.", "-Desid.", "Desid.", " dés.", "Gaṇit.", "Hariv.", " Hit.", "-Intens.", "Intens.", " int.", "KašīKh.", "KāšīKh.", "Kathās.", "Kauš.", "Kāv.", " Kir.", " Ku.", "KūrmaP.", " L.", "Malli.", "Mar.", "MhBh.", "MBh.", "Mb.", "Bh.", " Megh.", " Mn.", "(Mn.", " Ms.", "Mudr.", "Muṇd.", "MuṇdUp.", " N. ", "Naigh.", "Pāṇ.", "Pañc.", "Pañch.", "Pañcat.", "-Pass.", "Pass.", " Pat.", " Pur.", "Rāj.", "Rājat.", " R.", "Rām.", " RV.", "(RV.)", " Rv.", "Šāk.", "Šak.", "Ṣaḍv.Br.", "ShaḍvBr.", "ŠāǹkhBr.", "ŠāǹkhGṛ.", "ŠāǹkhGr.", "ŠāǹkhŠr.", "ŠBr.", "Sūryas.", "ŠvetUp.", " TS.", "v.l.", "(V.", " V.", "(В.", " В.", "Ved.", "VarBṛ.", "VarBṛS.", "VarBṛs.", "YĀjñ.", "Yājñ.", "Vikr.", " VP.", " V.P.", " VS.", " W.");
            if (dictionary == SanDictionaries.OBR)
            {
                // These OBR grammatical abbreviations keep their leading space inside the tip
                // span, unlike the MW ones below. " int." is in the list above too, and keeps the
                // span found there.
                var obrAbbreviationIndexes = AllIndexesOf(originalString, " n. ", " int.", " pass.", " ifc.", " iic.", " moy.", " act.");
                // Skips start indexes that are already taken, such as " int.", which also appears
                // in the shared list, so Add cannot throw on them.
                foreach (var pos in obrAbbreviationIndexes)
                {
                    if (!artIndexes.ContainsKey(pos.Key))
                        artIndexes.Add(pos.Key, pos.Value);
                }
                if (Core.Services.TextService.StartsWithAny(originalString, "caus.", "pass."))
                    artIndexes.Add(0, 5);
                else if (Core.Services.TextService.StartsWithAny(originalString, "int.", "ifc.", "iic.", "moy.", "act."))
                    artIndexes.Add(0, 4);
            }
            else if (dictionary == SanDictionaries.MW)
            {
                // Unlike the OBR abbreviations, MW ones are stored from pos.Key+1, so the leading
                // space is left out of the span.
                var mwAbbreviationIndexes = AllIndexesOf(originalString, " cs.", " ps.", " des.", " intv.");
                foreach (var pos in mwAbbreviationIndexes)
                {
                    artIndexes.Add(pos.Key + 1, pos.Value);
                }
                if (Core.Services.TextService.StartsWithAny(originalString, "cs.", "ps."))
                    artIndexes.Add(0, 3);
                else if (Core.Services.TextService.StartsWithAny(originalString, "des."))
                    artIndexes.Add(0, 4);
                else if (Core.Services.TextService.StartsWithAny(originalString, "intv."))
                    artIndexes.Add(0, 5);
            }
            // Each span carries its own substring. For " Mn." at 12 the tip text is " Mn." over
            // 12..16.
            foreach (var pos in artIndexes)
            {
                var articleContent = originalString.Substring(pos.Key, pos.Value - pos.Key);
                var clickableSpanArticle = new CustomClickableSpan(Designer.Theme.TooltipColor, articleContent);
                clickableSpanArticle.Click += (context as WordPageOld).ShowTip;
                formattedText.SetSpan(clickableSpanArticle, pos.Key, pos.Value, SpanTypes.ExclusiveExclusive);
            }
            artIndexes.Clear();
            // Longer labels come before their prefixes. Because AllIndexesOf keeps the first
            // pattern found at a start index, "cl.10" wins over "cl.1" at the same spot. Likewise
            // " — VII" at 20 takes 20..26 before " — VI" or " — V" can claim index 20.
            string[] clVerbClasses = { "cl.10", "cl.1", "cl.2", "cl.3", "cl.4", "cl.5", "cl.6", "cl.7", "cl.8", "cl.9" };
            string[] digitVerbClasses = { "10 P.", "10 A.", "10 Ā.", "10 U.", "9 P.", "9 A.", "9 Ā.", "9 U.", "8 P.", "8 A.", "8 Ā.", "8 U.", "7 P.", "7 A.", "7 Ā.", "7 U.", "6 P.", "6 A.", "6 Ā.", "6 U.", "5 P.", "5 A.", "5 Ā.", "5 U.", "4 P.", "4 A.", "4 Ā.", "4 U.", "3 P.", "3 A.", "3 Ā.", "3 U.", "2 P.", "2 A.", "2 Ā.", "2 U.", "1 P.", "1 A.", "1 Ā.", "1 U." };
            string[] romanVerbClasses = { " — III", " — IV", " — VIII", " — VII", " — VI", " — V", " — II", " — IX", " — I", " — X" };
            // Only one notation is searched, the first whose marker occurs in the text. When none
            // occurs, artIndexes stays the emptied map and no verb spans are added.
            if (originalString.Contains("cl."))
            {
                artIndexes = AllIndexesOf(originalString, clVerbClasses);
            }
            else if (originalString.Contains(" P.") || originalString.Contains(" A.") || originalString.Contains(" Ā.") || originalString.Contains(" U."))
            {
                artIndexes = AllIndexesOf(originalString, digitVerbClasses);
            }
            else if (originalString.Contains(" — "))
            {
                artIndexes = AllIndexesOf(originalString, romanVerbClasses);
            }
            foreach (var pos in artIndexes)
            {
                var clickableSpan = new CustomClickableSpan(Designer.Theme.VerbColor, originalString.Substring(pos.Key, pos.Value - pos.Key));
                clickableSpan.Click += (context as WordPageOld).OnVerbClassClicked;
                formattedText.SetSpan(clickableSpan, pos.Key, pos.Value, SpanTypes.ExclusiveExclusive);
            }
            return formattedText;
        }

        /// <summary>
        /// Returns a map from each match's start index to its exclusive end index across all
        /// values. An empty value throws ArgumentException. A start index already taken by an
        /// earlier value or occurrence is skipped, so the order of values sets which one wins.
        /// </summary>
        private static Dictionary<int, int> AllIndexesOf(string str, params string[] values)
        {
            var indexes = new Dictionary<int, int>();
            foreach (var value in values)
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("the string to find may not be empty", "value");
                // The search resumes after each match's full length, so occurrences of one value
                // never overlap. In "m.m." the value "m." is found at 0 and 2.
                for (int index = 0; ; index += value.Length)
                {
                    index = str.IndexOf(value, index);
                    if (index == -1)
                        break;
                    // "mf(" and "mfn(" end before their parenthesis, and ")n." starts after it, so
                    // the brackets are never included in a span.
                    if (value.Equals("mf(") && !indexes.Any(i => i.Key.Equals(index)))
                        indexes.Add(index, index + value.Length - 1);
                    else if (value.Equals("mfn(") && !indexes.Any(i => i.Key.Equals(index)))
                        indexes.Add(index, index + value.Length - 1);
                    else if (value.Equals(")n.") && !indexes.Any(i => i.Key.Equals(index + 1)))
                        indexes.Add(index + 1, index + value.Length);
                    else if (value.StartsWith("(") && !indexes.Any(i => i.Key == index))
                    {
                        // For a value wrapped in parentheses both brackets are dropped: "(RV.)" at
                        // 5 becomes 6..9. With only an opening "(" the span runs to the match's
                        // end: "(C." at 5 becomes 6..8.
                        if (value.EndsWith(")"))
                            indexes.Add(index + 1, index + value.Length - 1);
                        else
                            indexes.Add(index + 1, index + value.Length);
                    }
                    else if (!indexes.Any(i => i.Key == index))
                        indexes.Add(index, index + value.Length);

                }
            }
            return indexes;
        }
    }
}
