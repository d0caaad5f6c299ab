/*
 * Dictionary entry models read from JSON. Word holds the headword, transcription, homonym number,
 * translations and grammar text in several languages, a GrammarList of parsed Grammar readings,
 * and fields for the Apte dictionary. WordPreview is its id-and-name summary, WordsSet a list of
 * previews with a total count, and FullWordsSet a collection of full Words tagged with the request
 * string.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using IxvaLia.Core.Extensions;
using IxvaLia.LocalDB;
using NorraZo.Core.Models;

namespace IxvaLia.Core.Models
{
	public class Word
	{
        /// <summary>
        /// Starts at 0, and the setter turns null into 0, so Hom never reads null.
        /// </summary>
        private int? hom = 0;

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("word")]
        public string Name { get; set; }

        [JsonProperty("articleWord")]
        public string ArticleWord { get; set; }

        [JsonProperty("wordId")]
        public string WordId { get; set; }

        [JsonProperty("iast")]
        public string Transcription { get; set; }

        /// <summary>
        /// Include makes a JSON null reach the setter: "hom": null gives 0, "hom": 2 gives 2, and
        /// an absent key leaves 0.
        /// </summary>
        [JsonProperty("hom", NullValueHandling = NullValueHandling.Include)]
        public int? Hom
        {
            get { return hom; }
            set
            {
                if (value != null)
                {
                    hom = value;
                }
                else { hom = 0; }
            }
        }

        [JsonProperty("translation")]
        public string Translation { get; set; }

        [JsonProperty("conjugations")]
        public string Conjugations { get; set; }

        [JsonProperty("parts")]
        public string Parts { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("grammar")]
        public string Grammar { get; set; }

        /// <summary>
        /// Inside Word, Grammar names both the string property above and the model type; type
        /// positions such as this generic argument still resolve to the type.
        /// </summary>
        [JsonProperty("grammarList")]
        public ObservableCollection<Grammar> GrammarList { get; set; }

        [JsonProperty("spokenGram")]
        public string SpokenGram { get; set; }

        [JsonProperty("lsrGrammar")]
        public string LsrGrammar { get; set; }

        [JsonProperty("lsrWordGrammar")]
        public string LsrWordGrammar { get; set; }

        [JsonProperty("idParent")]
        public int? IdParent { get; set; }

        [JsonProperty("apteWord")]
        public string ApteWord { get; set; }

        [JsonProperty("apteTranscription")]
        public string ApteTranscription { get; set; }

        [JsonProperty("apteGrammar")]
        public string ApteGrammar { get; set; }

        [JsonProperty("apteGrammar2")]
        public string ApteGrammar2 { get; set; }

        [JsonProperty("apteDecl")]
        public string ApteDecl { get; set; }

        [JsonProperty("apteDecl2")]
        public string ApteDecl2 { get; set; }

        [JsonProperty("apteVariant")]
        public object ApteVariant { get; set; }

        [JsonProperty("apteTranslation")]
        public string ApteTranslation { get; set; }

        /// <summary>
        /// Unattributed, so only a key matching IsCompound by name binds it.
        /// </summary>
        public bool IsCompound { get; set; }

        [JsonProperty("translationRus")]
        public string TranslationRus { get; set; }

        [JsonProperty("translationUkr")]
        public string TranslationUkr { get; set; }

        [JsonProperty("grammarRus")]
        public string GrammarRus { get; set; }

        [JsonProperty("grammarUkr")]
        public string GrammarUkr { get; set; }

        /// <summary>
        /// Newtonsoft does not use non-public setters without an attribute, so JSON never fills
        /// this; only code in this assembly sets it.
        /// </summary>
        public string OriginDictInfo { get; internal set; }
    }

    public class WordPreview
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("word")]
        public string Name { get; set; }
    }

    public class WordsSet
    {
        [JsonProperty("content")]
        public ObservableCollection<WordPreview> WordsList { get; set; }

        [JsonProperty("totalElements")]
        public int TotalElements { get; set; }

        public string Request { get; set; }
    }

    /// <summary>
    /// Newtonsoft writes a collection as a JSON array, so Request is lost when this is serialized.
    /// </summary>
    public class FullWordsSet : ObservableCollection<Word>
    {
        public string Request { get; set; }
    }
}
