/*
 * Tests the static TextService helpers that name grammar forms, build form strings, format
 * base-form analyses and split and annotate articles, then the Android code that puts spans on
 * that text. The core tests call TextService directly with the default settings. The span test
 * first calls AppSetup.Setup and makes a page the current activity, because the header string is
 * read through it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Pages;
using IxvaLia.Droid.Templates;
using NorraZo.Core.Models;
using Plugin.CurrentActivity;
using Xunit;
using Designer = IxvaLia.Droid.Services.Designer;
using TextServiceAndroid = IxvaLia.Droid.Services.TextServiceAndroid;

namespace IxvaLia.Tests
{
    // Expectations assume the default settings: forms in Devanagari, ShowDictInfo on.
    public class TextServiceTests
    {
        [Fact]
        public void GrammarNamesPairBothWays()
        {
            // Each Devanagari tense name maps to a Latin name, and after spaces become underscores
            // that name parses to a SanTenseLatin member with the same number as the SanTense
            // member.
            foreach (var tense in TextService.SanTenses)
                Assert.Equal((int)Enum.Parse(typeof(SanTense), tense), (int)Enum.Parse(typeof(SanTenseLatin), TextService.GetTenseLatin(tense).Replace(" ", "_")));
            Assert.Equal(11, TextService.SanTenses.Count);
            Assert.Equal("Periphrastic Future", TextService.GetTenseLatin("लुट्"));
            Assert.Equal("Middle", TextService.GetVoiceLatin("आत्मनेपदे"));
            Assert.Equal("णिच्", TextService.GetDevaConjugationType(SanConjugationTypeLatin.Causative));
            Assert.Equal(SanConjugationTypeLatin.Intensive, TextService.GetSanConjugationTypeLatin(SanConjugationType.यङ्));
            Assert.Equal("Future Passive Participle", TextService.GetFullVerbFormName("तव्य / यत् / अनीयर्"));
            Assert.Equal("शानच् कर्मणि", TextService.GetFullVerbFormNameDeva("Present Passive Participle"));
            // A name with no known full form returns an empty string, not null.
            Assert.Equal("", TextService.GetFullVerbFormName("कृत्"));
            Assert.Equal("Absolutive", TextService.GetIndeclVerbFormLatin("ल्यप्"));
            Assert.Equal("Periphrastic Perfect", TextService.GetIndeclVerbFormLatin("लिट्"));
            Assert.Equal(SanGenderLatinShort.f, SanGenderLatin.Feminine.ToShort());
        }

        [Fact]
        public void FormsJoinOneVariantALine()
        {
            // Only the two given variants appear, joined by '\n', so the null and empty arguments
            // add no lines.
            Assert.Equal("नयतु\nनयतात्", TextService.MakeComplexConjugationForm("नयतु", "नयतात्", null, ""));
            Assert.Equal("देवाः", TextService.MakeComplexDeclensionForm(null, "देवाः", null));
            Assert.Equal("", TextService.ApplyVerbCorrections(TextService.MakeComplexDeclensionForm(null, null, null)));
            // The root sign, the accent mark and the trailing number are all removed, leaving the
            // bare root.
            Assert.Equal("गम्", TextService.ToProperVerbForm("√गम्॑ 1"));
            // A stem ending in short a gets the long ā (देव → देवा), while a stem that already
            // ends in ई comes back unchanged.
            Assert.Equal("देवा", TextService.GetFeminineForm("देव"));
            Assert.Equal("नदी", TextService.GetFeminineForm("नदी"));
            Assert.False(TextService.IsEndsOnShortA(null));
        }

        [Fact]
        public void BaseFormsAreFormattedForBothPages()
        {
            // A local function builds a fresh set for each call, so no call sees objects changed
            // by another.
            FullWordsSet Analyses() => new FullWordsSet
            {
                new Word
                {
                    // Four analyses of देवौ: two identical noun ones, a causative verb and an
                    // infinitive.
                    Name = "देवौ",
                    GrammarList = new ObservableCollection<Grammar>
                    {
                        new Grammar { BaseWord = "देव", Part = "noun", Noun = "1", Gender = "पुंलिङ्ग", Caze = "प्रथमा", Number = "द्विवचनम्" },
                        new Grammar { BaseWord = "देव", Part = "noun", Noun = "1", Gender = "पुंलिङ्ग", Caze = "प्रथमा", Number = "द्विवचनम्" },
                        new Grammar { BaseWord = "नी", Part = "verb", Verb = "1", Tense = "लट्", Voice = "परस्मैपदे", Person = "प्रथम", Number = "एकवचनम्", ConjugationType = "णिच्" },
                        new Grammar { BaseWord = "नी 1", Part = "indeclinable", Verb = "1", GrammarDescription = "तुमुन्" },
                    }
                }
            };

            // The duplicate noun analysis yields one row, so there are three. This overload writes
            // "description of/from base" and ends each row with '\n'. The verb root gets √, and
            // "नी 1" loses its number.
            Assert.Equal(new[] { "m, Nominative Dual of noun देव\n", "Caus. Present Active Third Sing. from √नी\n", "Infinitive from √नी\n" },
                TextService.GetFormattedBaseForms(Analyses()).Select(i => i.FormattedGrammar));
            // Given the request and true, rows become "base - description" with no newline.
            Assert.Equal(new[] { "देव - m, Nominative Dual", "√नी - Caus. Present Active Third Sing.", "√नी - Infinitive" },
                TextService.GetFormattedBaseForms("देवौ", Analyses(), true).Select(i => i.FormattedGrammar));
            // A Latin request may match several words: each one's forms follow a title row.
            var titled = TextService.GetFormattedBaseForms("devau", Analyses(), true).ToList();
            // The title row is named after the analysed form and has no grammar. The rows of its
            // base words follow, starting with देव.
            Assert.Equal(new[] { "देवौ", "देव" }, titled.Take(2).Select(i => i.BaseWord));
            Assert.Null(titled[0].FormattedGrammar);
        }

        [Fact]
        public void ArticleTooltipsAndSimpleArticles()
        {
            var words = new ObservableCollection<Word>
            {
                new Word { Id = "101", Name = "अग्नि", Origin = "Monier", Grammar = "m.", Translation = "fire, sacrificial fire RV. MBh.; the number three Sūryas.; bile L." },
                new Word { Id = "107", Name = "अग्नि", Origin = "Stchoupak", Translation = "m. feu.\n\nle dieu Agni." },
            };
            // The Monier text holds four abbreviations, RV., MBh., Sūryas. and L., and each
            // becomes a tooltip attribute whose text is looked up.
            var article = TextService.GetAttributedTranslations(TextService.ApplyCorrections(words), "fire");
            var tooltips = article.Attributes.Where(i => i.Type == AttributedPart.ColorizableParts.Tooltip)
                .Select(i => TextService.GetTooltipText(article.Text.Substring(i.StartInd, i.Length))).ToList();
            // The sort is ordinal because the order of the attributes is not checked.
            Assert.Equal(new[] { "Lexicographers", "Mahābhārata", "Sūrya-siddhānta", "Ṛgveda" }, tooltips.OrderBy(i => i, StringComparer.Ordinal));
            Assert.Null(TextService.GetTooltipText("Xyz."));

            // The first article is returned as the same object. The second is split at its blank
            // line into two entries, and its leading "m." moves into Grammar.
            var simple = TextService.GetSimpleArticles(words);
            Assert.Same(words[0], simple[0]);
            Assert.Equal(new[] { "feu.", "le dieu Agni." }, simple.Skip(1).Select(i => i.Translation));
            Assert.Equal("m.", simple[1].Grammar);
            Assert.Equal("id. fire", TextService.MuteHtmlAttributes("<i>id.</i> fire"));
        }

        static (int, int)[] Spans(ISpanned text) => text.GetSpans(0, text.Length(), null).Select(i => (text.GetSpanStart(i), text.GetSpanEnd(i))).ToArray();

        // The app's colouring of forms and articles: a form of one word is its base word as a whole, from
        // either end, and an abbreviation both tip lists hold gets one tip.
        [Fact]
        public void AndroidSpansCoverOneWordFormsAndSharedAbbreviations()
        {
            AppSetup.Setup();
            // अग्नि is five UTF-16 units, so one span covering 0–5 colours the whole word.
            Assert.Equal(new[] { (0, 5) }, Spans(Designer.GetStyledOriginForm("अग्नि")));

            var forms = new BaseFormsRecyclerAdapter(new ObservableCollection<SimpleGrammar> { new SimpleGrammar { FormattedGrammar = "अग्नि" } }, null);
            // The row is created and bound through the adapter's own calls, so it is coloured
            // exactly as it would be on screen.
            var row = (BaseFormsItemViewHolder)forms.OnCreateViewHolder(new LinearLayout(new ContextWrapper()), forms.GetItemViewType(0));
            forms.OnBindViewHolder(row, 0);
            Assert.Equal(new[] { (0, 5) }, Spans((ISpanned)row.txtBaseForm.TextFormatted));

            var page = new WordPageOld();
            // ??= keeps an activity that is already current and sets the page only when there is
            // none.
            CrossCurrentActivity.Current.Activity ??= page; // the origin header's string comes through it
            var origin = Designer.GetStyledOriginForms(new ObservableCollection<SimpleGrammar>
                { new SimpleGrammar { BaseWord = "अग्नि", FormattedGrammar = "अग्नि\n", Parts = new ObservableCollection<string>() } }, null);
            var link = origin.GetSpans(0, origin.Length(), null).OfType<SanClickableSpan>().Single();
            // The one clickable link covers the last five characters, the base word at the end of
            // the header.
            Assert.Equal((origin.Length() - 5, origin.Length()), (origin.GetSpanStart(link), origin.GetSpanEnd(link)));

            var article = TextServiceAndroid.SetClickableSpans(new SpannableString("mener, int. conduire"), page, SanDictionaries.OBR);
            // In "mener, int. conduire", 6–11 covers the space before "int." together with the
            // abbreviation.
            Assert.Equal(new[] { (6, 11) }, Spans(article));
        }
    }
}
