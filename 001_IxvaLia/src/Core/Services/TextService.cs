/*
 * Converts Sanskrit grammar labels between the Devanagari-named and Latin-named enums, cleans
 * Sanskrit text, expands dictionary abbreviations for tooltips, and shapes dictionary words and
 * grammar records for display. Pair is the core conversion: it turns a label into an enum member
 * name, tries each source enum in turn, and returns the target enum's member with the same integer
 * value. Word and ExtendedWord are converted in both directions around NorraZo's
 * DictionaryArticlesService. The GetFormattedBaseForms overloads build on FormatGrammar and read
 * Settings.PreferableScript, and they rewrite each Grammar.BaseWord they are given to Devanagari
 * only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using IxvaLia.Core.Models;
using NorraZo.Core.Services;
using AttributedArticle = NorraZo.Core.Models.AttributedArticle;
using ExtendedWord = NorraZo.Core.Models.ExtendedWord;

namespace IxvaLia.Core.Services
{
    // Devanagari and Latin grammar enums pair by value; articles go through NorraZo's DictionaryArticlesService.
    public static class TextService
    {
        /// <summary>
        /// Fourteen independent vowels followed by 33 consonant letters; in this class it only
        /// decides at 244 whether a search request is Devanagari.
        /// </summary>
        public static char[] devaChars = { 'अ', 'आ', 'इ', 'ई', 'उ', 'ऊ', 'ए', 'ऐ', 'ओ', 'औ', 'ऋ', 'ॠ', 'ऌ', 'ॡ', 'क', 'ख', 'ग', 'घ', 'ङ', 'च', 'छ', 'ज', 'झ', 'ञ', 'ट', 'ठ', 'ड', 'ढ', 'ण', 'त', 'थ', 'द', 'ध', 'न', 'प', 'फ', 'ब', 'भ', 'म', 'य', 'र', 'ल', 'व', 'श', 'ष', 'स', 'ह' };

        public static char[] devaVowels = { 'अ', 'आ', 'इ', 'ई', 'उ', 'ऊ', 'ए', 'ऐ', 'ओ', 'औ', 'ऋ', 'ॠ', 'ऌ', 'ॡ' };

        /// <summary>
        /// Lines up with devaVowels by position: from index 1 each entry is the vowel sign of the
        /// vowel at that index (ा for आ, ॣ for ॡ); index 0 holds the virama, since अ has no sign of
        /// its own.
        /// </summary>
        public static char[] devaDiacritics = { '्', 'ा', 'ि', 'ी', 'ु', 'ू', 'े', 'ै', 'ो', 'ौ', 'ृ', 'ॄ', 'ॢ', 'ॣ' };

        /// <summary>
        /// Member names in declaration order.
        /// </summary>
        public static readonly List<string> SanTenses = Enum.GetNames(typeof(SanTense)).ToList();

        // क्त्वा and ल्यप् are both absolutives, so SanVerbIndeclinable does not pair by value here.
        static readonly SanVerbIndeclinableLatin[] indeclinablesLatin =
            { SanVerbIndeclinableLatin.Infinitive, SanVerbIndeclinableLatin.Absolutive, SanVerbIndeclinableLatin.Absolutive, SanVerbIndeclinableLatin.Periphrastic_Perfect };

        /// <summary>
        /// Keys compare ignoring case, so pairs such as "N." and "n." share one entry; the indexer
        /// initializer overwrites rather than throwing on such repeats. Cyrillic look-alike keys
        /// ("АВ.", "К.", "В.") are separate entries because they are different characters.
        /// </summary>
        static readonly Dictionary<string, string> tooltips = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["AV."] = "Atharvaveda", ["A.V."] = "Atharvaveda", ["АВ."] = "Atharvaveda", ["Ācāranirṇ."] = "Ācāranirṇaya",
            ["Ait."] = "Aitareya", ["AitĀr."] = "Aitareya-āraṇyaka", ["AitBr."] = "Aitareya-brāhmaṇa", ["AitUp."] = "Aitareya-upaniṣad",
            ["Āpast."] = "Āpastamba", ["Āp."] = "Āpastamba", ["Āpast.Śr."] = "Āpastamba-śrauta-sūtra", ["ĀpŚr."] = "Āpastamba-śrauta-sūtra",
            ["ĀpGṛ."] = "Āpastamba-gṛhya-sūtra", ["ĀŚvŚr."] = "Āśvalāyana-śrauta-sūtra", ["Ār."] = "Āraṇyaka", ["Bg."] = "Bhagavad-gītā",
            ["Bhāg."] = "Bhāgavata-purāṇa", ["BhP."] = "Bhāgavata-purāṇa", ["Bhartṛ."] = "Bhartṛhari", ["BṛĀrUp."] = "Bṛhad-āraṇyaka-upaniṣad",
            ["C."] = "Classical Sanskrit", ["К."] = "Classical Sanskrit", ["V."] = "Vedic", ["В."] = "Vedic", ["Ved."] = "Vedic",
            ["Cat."] = "Catalogus catalogorum", ["Caus."] = "Causative", ["cs."] = "Causative", ["Cāṇ."] = "Cāṇakya", ["Chāṇ."] = "Cāṇakya",
            ["Ch. Up."] = "Chāndogya-upaniṣad", ["ChUp."] = "Chāndogya-upaniṣad", ["Comp."] = "Compound", ["InCompound"] = "In a compound",
            ["Daśar."] = "Daśarūpa", ["Desid."] = "Desiderative", ["des."] = "Desiderative", ["dés."] = "Desiderative", ["Hariv."] = "Harivaṃśa",
            ["Hit."] = "Hitopadeśa", ["Intens."] = "Intensive", ["intv."] = "Intensive", ["int."] = "Intensive", ["KāśīKh."] = "Kāśī-khaṇḍa",
            ["KaśīKh."] = "Kāśī-khaṇḍa", ["Kathās."] = "Kathāsaritsāgara", ["Kauś."] = "Kauśika-sūtra", ["Kir."] = "Kirātārjunīya",
            ["Ku."] = "Kumārasambhava", ["KūrmaP."] = "Kūrma-purāṇa", ["L."] = "Lexicographers", ["Malli."] = "Mallinātha",
            ["MBh."] = "Mahābhārata", ["MhBh."] = "Mahābhārata", ["Mb."] = "Mahābhārata", ["Megh."] = "Meghadūta", ["Mn."] = "Manusmṛti",
            ["Mudr."] = "Mudrārākṣasa", ["Muṇd."] = "Muṇḍaka-upaniṣad", ["MuṇdUp."] = "Muṇḍaka-upaniṣad", ["N."] = "Name", ["n."] = "Name",
            ["Naigh."] = "Naighaṇṭuka", ["Pāṇ."] = "Pāṇini", ["Pañc."] = "Pañcatantra", ["Pañch."] = "Pañcatantra", ["Pañcat."] = "Pañcatantra",
            ["Pass."] = "Passive", ["ps."] = "Passive", ["Pat."] = "Patañjali", ["Pur."] = "Purāṇa", ["Rāj."] = "Rājataraṅgiṇī",
            ["Rājat."] = "Rājataraṅgiṇī", ["R."] = "Rāmāyaṇa", ["Rām."] = "Rāmāyaṇa", ["RV."] = "Ṛgveda", ["Śāk."] = "Śakuntalā", ["Śak."] = "Śakuntalā",
            ["Ṣaḍv.Br."] = "Ṣaḍviṃśa-brāhmaṇa", ["ShaḍvBr."] = "Ṣaḍviṃśa-brāhmaṇa", ["ŚāṅkhBr."] = "Śāṅkhāyana-brāhmaṇa",
            ["ŚāṅkhGṛ."] = "Śāṅkhāyana-gṛhya-sūtra", ["ŚāṅkhGr."] = "Śāṅkhāyana-gṛhya-sūtra", ["ŚāṅkhŚr."] = "Śāṅkhāyana-śrauta-sūtra",
            ["ŚBr."] = "Śatapatha-brāhmaṇa", ["Sūryas."] = "Sūrya-siddhānta", ["ŚvetUp."] = "Śvetāśvatara-upaniṣad", ["TS."] = "Taittirīya-saṃhitā",
            ["v.l."] = "varia lectio, a various reading", ["VarBṛS."] = "Varāhamihira's Bṛhat-saṃhitā", ["Yājñ."] = "Yājñavalkya",
            ["Vikr."] = "Vikramorvaśī", ["VP."] = "Viṣṇu-purāṇa", ["V.P."] = "Viṣṇu-purāṇa", ["VS."] = "Vājasaneyi-saṃhitā", ["W."] = "Wilson",
            ["E."] = "Etymology", ["ifc."] = "At the end of a compound", ["iic."] = "At the beginning of a compound", ["moy."] = "Middle voice",
            ["act."] = "Active voice"
        };

        // Name in enum `to` of the value `value` names in one of `from` ("_" shown as " ", "___" as " / "); null if none.
        static string Pair(string value, Type to, params Type[] from)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            // Turns a display label into member-name form: "a b / c" becomes "a_b___c". The
            // reverse replacements at 66 restore the spacing.
            var key = Regex.Replace(value.Trim(), @"\s*/\s*", "___").Replace(' ', '_');
            // Order of `from` matters: the first source enum that parses and has a matching value
            // in `to` wins. A failed parse or a value missing from `to` moves on to the next type.
            foreach (var type in from)
            {
                // Parsing ignores case. Enum.TryParse also accepts a numeric string, which is then
                // looked up in `to` by that number.
                if (Enum.TryParse(type, key, true, out var member) && Enum.IsDefined(to, Convert.ToInt32(member)))
                    return Enum.GetName(to, Convert.ToInt32(member)).Replace("___", " / ").Replace('_', ' ');
            }
            return null;
        }

        /// <summary>
        /// An unpaired tense comes back unchanged. This differs from the participle lookups, which
        /// return "".
        /// </summary>
        public static string GetTenseLatin(string tense) => Pair(tense, typeof(SanTenseLatin), typeof(SanTense), typeof(SanTenseLatin)) ?? tense;

        public static string GetVoiceLatin(string voice) => Pair(voice, typeof(SanVoiceLatin), typeof(SanVoice), typeof(SanVoiceLatin)) ?? voice;

        /// <summary>
        /// Parsing here is case-sensitive. The member's integer value indexes indeclinablesLatin,
        /// so values 1 and 2 both give "Absolutive".
        /// </summary>
        public static string GetIndeclVerbFormLatin(string form) =>
            Enum.TryParse(typeof(SanVerbIndeclinable), form?.Trim(), out var member) && Enum.IsDefined(typeof(SanVerbIndeclinable), member)
                ? indeclinablesLatin[Convert.ToInt32(member)].ToString().Replace('_', ' ') : form;

        /// <summary>
        /// Returns "" instead of null when nothing pairs; FormatGrammar tests for "" before falling
        /// back to the indeclinable forms.
        /// </summary>
        public static string GetFullVerbFormName(string participleName) =>
            Pair(participleName, typeof(SanParticipleLatin), typeof(SanParticiple), typeof(SanParticipleLatin)) ?? "";

        /// <summary>
        /// Accepts either naming and always answers with the SanParticiple (Devanagari) member
        /// name.
        /// </summary>
        public static string GetFullVerbFormNameDeva(string participleName) =>
            Pair(participleName, typeof(SanParticiple), typeof(SanParticiple), typeof(SanParticipleLatin)) ?? "";

        /// <summary>
        /// A plain cast that keeps the integer, so a value with no member in the target enum prints
        /// as its number.
        /// </summary>
        public static SanConjugationTypeLatin GetSanConjugationTypeLatin(SanConjugationType type) => (SanConjugationTypeLatin)type;

        public static string GetDevaConjugationType(SanConjugationTypeLatin type) => ((SanConjugationType)type).ToString();

        public static SanGenderLatinShort ToShort(this SanGenderLatin gender) => (SanGenderLatinShort)gender;

        // The root as the server keys it: Devanagari only, without √, stress marks or homonym numbers.
        public static string ToProperVerbForm(string word) =>
            word == null ? null : new string(TakeOnlyDevanagari(word).Where(i => i != '\u0951' && i != '\u0952' && !(i >= '०' && i <= '९')).ToArray());

        /// <summary>
        /// Null and empty forms are skipped; if all four are empty the result is "".
        /// </summary>
        public static string MakeComplexConjugationForm(string form, string form2, string form3, string form4) =>
            string.Join("\n", new[] { form, form2, form3, form4 }.Where(i => !string.IsNullOrEmpty(i)));

        public static string MakeComplexDeclensionForm(string form, string form2, string form3) => MakeComplexConjugationForm(form, form2, form3, null);

        // null gives "", so the result can be transliterated; variant lines are trimmed, blank ones dropped.
        public static string ApplyVerbCorrections(string form) =>
            form == null ? "" : string.Join("\n", form.Split('\n').Select(i => i.Trim()).Where(i => i.Length > 0));

        /// <summary>
        /// A word whose last character is a bare consonant letter (क–ह, or the nukta letters
        /// U+0958–U+095F) carries the inherent a: "देव" ends in व and gives true, while "देवा" ends
        /// in the sign ा and gives false. Null and empty strings give false.
        /// </summary>
        public static bool IsEndsOnShortA(string word)
        {
            var last = string.IsNullOrEmpty(word) ? '\0' : word[word.Length - 1];
            return last >= 'क' && last <= 'ह' || last >= '\u0958' && last <= '\u095F';
        }

        // An a-stem's feminine is in ā (देव → देवा), the declension Panini builds; other words stay as they are.
        public static string GetFeminineForm(string word) => IsEndsOnShortA(word) ? word + "ा" : word;

        /// <summary>
        /// Keeps only characters of the Devanagari block U+0900–U+097F; null stays null.
        /// </summary>
        public static string TakeOnlyDevanagari(string text) =>
            text == null ? null : new string(text.Where(i => i >= '\u0900' && i <= '\u097F').ToArray());

        // One character for one, so indexes found in the result fit the original text.
        public static string ReplaceDiacritics(string text)
        {
            // Both strings hold 33 characters, and the index of a character in `from` selects its
            // plain letter in `to`; for example "kṛṣṇa" becomes "krsna".
            const string from = "āīūṛṝḷḹṅñṭḍṇśṣṃḥǹĀĪŪṚṜḶḸṄÑṬḌṆŚṢṂḤ", to = "aiurrllnntdnssmhnAIURRLLNNTDNSSMH";
            return text == null ? null : new string(text.Select(i => from.IndexOf(i) is var k && k >= 0 ? to[k] : i).ToArray());
        }

        /// <summary>
        /// Shortens the Cyrillic gender abbreviations ending in "р." to a single letter; for
        /// example "ж.р." becomes "ж.". The null-conditional skips the whole chain for null.
        /// </summary>
        public static string NormalizeKocherhinaGrammar(string grammar) =>
            grammar?.Replace("ч.р.", "ч.").Replace("м.р.", "м.").Replace("ж.р.", "ж.").Replace("с.р.", "с.").Replace("ср.р.", "с.");

        public static string NormilizeDiacritic(this string text) => DictionaryArticlesService.NormalizeDiacritic(text);

        /// <summary>
        /// Removes every complete tag along with its attributes: "&lt;b&gt;deva&lt;/b&gt;" gives
        /// "deva".
        /// </summary>
        public static string MuteHtmlAttributes(string text) => text == null ? null : Regex.Replace(text, "<[^>]*>", "");

        /// <summary>
        /// Ordinal comparison; null or empty text is never a match.
        /// </summary>
        public static bool StartsWithAny(string text, params string[] values) =>
            !string.IsNullOrEmpty(text) && values.Any(i => text.StartsWith(i, StringComparison.Ordinal));

        public static char GetFullVowel(char diacritic) => TextServices.GetFullVowel(diacritic);

        /// <summary>
        /// The search starts at index 0.
        /// </summary>
        public static Dictionary<int, int> AllIndexesOf(string text, params string[] values) => TextServices.AllIndexesOf(text, 0, values);

        // The tooltip span may carry a leading space, "(", "-" or a trailing ";"; null when unknown.
        public static string GetTooltipText(string abbreviation)
        {
            // Trims whitespace, then outer brackets, hyphens and punctuation, then whitespace
            // again, so " (MBh.;" becomes "MBh.". The final dot is kept because the keys include
            // it. The háček and ǹ letters are then mapped to the spellings used in the keys.
            var key = abbreviation?.Trim().Trim('(', ')', '-', ';', ':').Trim().Replace('Š', 'Ś').Replace('š', 'ś').Replace('ǹ', 'ṅ');
            return key != null && tooltips.TryGetValue(key, out var text) ? text : null;
        }

        /// <summary>
        /// Copies the fields without cleaning them: a non-numeric Id becomes 0, a null Hom becomes
        /// 0, and a null Translation becomes "".
        /// </summary>
        static ExtendedWord ToExtendedWord(Word word) => new ExtendedWord
        {
            Id = int.TryParse(word.Id, out var id) ? id : 0, DevaWord = word.Name, IastWord = word.Transcription, ArticleWord = word.ArticleWord,
            Origin = word.Origin, Language = word.Language, Translation = word.Translation ?? "", Hom = word.Hom ?? 0,
            NounGrammar = word.Grammar, Parts = word.Parts, Conjugations = word.Conjugations, IsCompound = word.IsCompound
        };

        // Words NorraZo keeps whole come back as the same objects; split Stchoupak paragraphs as new ones.
        public static ObservableCollection<Word> GetSimpleArticles(IEnumerable<Word> words)
        {
            if (words == null)
                return null;
            // Each Word is keyed by the ExtendedWord built from it, so the lookup at 159 can find
            // the original Word when the service hands back that same key object.
            var sources = words.ToDictionary(ToExtendedWord, i => i);
            return new ObservableCollection<Word>(DictionaryArticlesService.GetSimpleArticles(sources.Keys).Select(i =>
            {
                if (sources.TryGetValue(i, out var word))
                {
                    // The caller's Word is updated in place with the translation the service
                    // produced.
                    word.Translation = i.Translation;
                    return word;
                }
                // For an article not among the keys, a new Word is built from the article's
                // fields, with the integer Id turned back into a string.
                return new Word
                {
                    Id = i.Id.ToString(), Name = i.DevaWord, Transcription = i.IastWord, ArticleWord = i.ArticleWord, Origin = i.Origin, Language = i.Language,
                    Translation = i.Translation, Hom = i.Hom, Grammar = i.NounGrammar, Parts = i.Parts, Conjugations = i.Conjugations, IsCompound = i.IsCompound
                };
            }));
        }

        // Copies (the words stay unchanged) with each dictionary's own grammar and translation fields folded in.
        public static ObservableCollection<ExtendedWord> ApplyCorrections(IEnumerable<Word> words)
        {
            // `words` must not be null; unlike GetSimpleArticles there is no null check.
            var result = new ObservableCollection<ExtendedWord>();
            foreach (var word in words)
            {
                var article = ToExtendedWord(word);
                // Uses the first non-blank source, in this order: general, Apte, Russian,
                // Ukrainian. If all are blank, the translation is "".
                article.Translation = (FirstFilled(word.Translation, word.ApteTranslation, word.TranslationRus, word.TranslationUkr) ?? "").NormilizeDiacritic().NormalizeStress();
                // Grammar priority runs spoken, LSR, Apte, general, Russian, Ukrainian. The spoken
                // and LSR spellings are normalized first ("m.n." becomes "m. n."). The result
                // stays null if every source is blank.
                article.NounGrammar = FirstFilled(word.SpokenGram?.Replace("indecl.", "ind.").Replace("m.n.", "m. n."),
                    word.LsrWordGrammar?.Replace("m., n.", "m. n."), word.ApteGrammar, word.Grammar, word.GrammarRus, word.GrammarUkr);
                // Existing conjugations win; otherwise the LSR grammar is used after its Cyrillic
                // gender marks are shortened.
                article.Conjugations = FirstFilled(word.Conjugations, NormalizeKocherhinaGrammar(word.LsrGrammar));
                result.Add(article);
            }
            return result;
        }

        /// <summary>
        /// Returns null when every value is null or whitespace.
        /// </summary>
        static string FirstFilled(params string[] values) => values.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i));

        /// <summary>
        /// The app's script setting is cast to NorraZo's enum by integer value.
        /// </summary>
        public static AttributedArticle GetAttributedTranslations(ObservableCollection<ExtendedWord> articles, string highlightedWord) =>
            DictionaryArticlesService.GetAttributedTranslations(articles, highlightedWord, Settings.ShowDictInfo, (NorraZo.Core.SanskritScript)Settings.PreferableScript);

        // "m, Nominative Sing.", "Caus. Present Active Third Pl.", "Infinitive": the markers 002's colouring reads.
        static string FormatGrammar(Grammar grammar)
        {
            // Only "Singular" and "Plural" are abbreviated; any other number name passes through
            // unchanged.
            var number = Pair(grammar.Number, typeof(SanNumberLatin), typeof(SanNumber), typeof(SanNumberLatin))?.Replace("Singular", "Sing.").Replace("Plural", "Pl.");
            var tense = Pair(grammar.Tense, typeof(SanTenseLatin), typeof(SanTense), typeof(SanTenseLatin));
            // A tense that pairs makes this a verb form. Otherwise a pairing case makes it a noun
            // form, and failing both, the description is read as a participle or indeclinable.
            if (tense != null)
            {
                var type = Pair(grammar.ConjugationType, typeof(SanConjugationTypeLatin), typeof(SanConjugationType), typeof(SanConjugationTypeLatin));
                // Only these three conjugation types get a prefix; any other type, or none, adds
                // nothing.
                var typeShort = type == "Causative" ? "Caus." : type == "Desiderative" ? "Desid." : type == "Intensive" ? "Int." : null;
                // Empty parts drop out of the join. An unknown voice still appears as its raw
                // text, because GetVoiceLatin falls back to the input, whereas an unknown person
                // disappears because Pair returns null.
                return string.Join(" ", new[] { typeShort, tense, GetVoiceLatin(grammar.Voice),
                    Pair(grammar.Person, typeof(SanPersonLatin), typeof(SanPerson), typeof(SanPersonLatin)), number }.Where(i => !string.IsNullOrEmpty(i)));
            }
            var caze = Pair(grammar.Caze, typeof(VibhaktiLatin), typeof(Vibhakti), typeof(VibhaktiLatin));
            if (caze != null)
            {
                var gender = Pair(grammar.Gender, typeof(SanGenderLatinShort), typeof(SanGender), typeof(SanGenderLatin), typeof(SanGenderLatinShort));
                // A missing gender, or one that pairs to "a", is left out, giving "Nominative
                // Sing." rather than "m, Nominative Sing.".
                return (gender == null || gender == "a" ? "" : gender + ", ") + caze + (number == null ? "" : " " + number);
            }
            var participle = GetFullVerbFormName(grammar.GrammarDescription);
            return participle != "" ? participle : GetIndeclVerbFormLatin(grammar.GrammarDescription);
        }

        /// <summary>
        /// Parts is never null for forms built at 221.
        /// </summary>
        static bool IsVerbal(SimpleGrammar form) => form.Parts.Contains("verb") || form.Parts.Contains("participle") || form.Parts.Contains("indeclinable");

        /// <summary>
        /// With Latin preferred, the Devanagari word is transliterated through
        /// TextServices.ToTranscription; otherwise it is returned as is.
        /// </summary>
        static string InPreferableScript(string word) => Settings.PreferableScript == SanskritScript.Latin ? TextServices.ToTranscription(word) : word;

        public static ObservableCollection<SimpleGrammar> GetFormattedBaseForms(IEnumerable<Grammar> grammarList, bool sort)
        {
            // Parts is split on commas and spaces. A record flagged Verb == "1" with no Part is
            // tagged "verb" so that IsVerbal treats it as verbal. Records with the same base and
            // formatted grammar collapse to the first one, and groups keep the order in which each
            // first appeared.
            var forms = grammarList.Select(i => new SimpleGrammar
            {
                BaseWord = i.BaseWord,
                FormattedGrammar = FormatGrammar(i),
                Parts = new ObservableCollection<string>((i.Part ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Concat(i.Verb == "1" && string.IsNullOrEmpty(i.Part) ? new[] { "verb" } : new string[0]))
            }).GroupBy(i => i.BaseWord + "|" + i.FormattedGrammar).Select(i => i.First());
            // The query is lazy, so FormatGrammar runs only here. OrderBy is stable, so equal
            // bases keep their grouped order.
            return new ObservableCollection<SimpleGrammar>(sort ? forms.OrderBy(i => i.BaseWord, StringComparer.Ordinal) : forms);
        }

        // Word page: "grammar from √root\n" or "grammar of noun base\n", the base last (it is the link).
        public static ObservableCollection<SimpleGrammar> GetFormattedBaseForms(FullWordsSet words)
        {
            // Null grammar lists are skipped. The lambda overwrites each Grammar's BaseWord with
            // its Devanagari-only form, which changes the caller's objects.
            var forms = GetFormattedBaseForms(words.SelectMany(i => i.GrammarList ?? new ObservableCollection<Grammar>())
                .Select(i => { i.BaseWord = TakeOnlyDevanagari(i.BaseWord); return i; }), false);
            // With Devanagari preferred, a verbal form on base गम् becomes "... from √गम्\n", and
            // a nominal form becomes "... of noun <base>\n".
            foreach (var form in forms)
                form.FormattedGrammar += (IsVerbal(form) ? " from √" : " of noun ") + InPreferableScript(form.BaseWord) + "\n";
            return forms;
        }

        // Search list: "√root - grammar"; a Latin request may match several words, so each gets a title row.
        public static IEnumerable<SimpleGrammar> GetFormattedBaseForms(string request, FullWordsSet words, bool sort)
        {
            // A request counts as Latin when it is empty or its first character is not in
            // devaChars, so one that starts with a vowel sign or a digit is treated as Latin too.
            var isLatinRequest = string.IsNullOrEmpty(request) || !devaChars.Contains(request[0]);
            var result = new ObservableCollection<SimpleGrammar>();
            foreach (var word in words)
            {
                var forms = GetFormattedBaseForms((word.GrammarList ?? new ObservableCollection<Grammar>())
                    .Select(i => { i.BaseWord = TakeOnlyDevanagari(i.BaseWord); return i; }), sort);
                // The title row has only a BaseWord and empty Parts. It is added only for words
                // that produced at least one form.
                if (forms.Count > 0 && isLatinRequest)
                    result.Add(new SimpleGrammar { BaseWord = InPreferableScript(word.Name), Parts = new ObservableCollection<string>() });
                foreach (var form in forms)
                {
                    // Verbal forms get the √ prefix, so a row reads "√<base> - <grammar>".
                    form.FormattedGrammar = (IsVerbal(form) ? "√" : "") + InPreferableScript(form.BaseWord) + " - " + form.FormattedGrammar;
                    result.Add(form);
                }
            }
            // The result is fully built here; it is returned as IEnumerable, not as a lazy query.
            return result;
        }
    }
}
