/*
 * JSON shapes for a noun's declension. A Declension header carries word attributes and source-word
 * links plus two row collections: DeclDevaList rows hold the case forms for each number, and
 * AdverbDevaList rows hold form and word pairs. SimpleDeclension is a flat case row with one form
 * per number.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace IxvaLia.Core.Models
{
	public class Declension
	{
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("devabase")]
        public string Devabase { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("adj")]
        public string Adj { get; set; }

        /// <summary>
        /// Typed object so that any JSON value binds. Newtonsoft stores scalars as their primitive
        /// values and objects or arrays as tokens, so callers must check the runtime type.
        /// </summary>
        [JsonProperty("participle")]
        public object Participle { get; set; }

        /// <summary>
        /// A string here, while ConjDevaList.Clas is an int.
        /// </summary>
        [JsonProperty("clas")]
        public string Clas { get; set; }

        [JsonProperty("verb")]
        public string Verb { get; set; }

        [JsonProperty("sourceWordRoma")]
        public string SourceWordRoma { get; set; }

        [JsonProperty("sourcePart")]
        public string SourcePart { get; set; }

        [JsonProperty("sourceWordDeva")]
        public string SourceWordDeva { get; set; }

        /// <summary>
        /// Left null when the key is absent, so check before iterating.
        /// </summary>
        [JsonProperty("declDevaList")]
        public ObservableCollection<DeclDevaList> DeclDevaList { get; set; }

        [JsonProperty("adverbDevaList")]
        public ObservableCollection<AdverbDevaList> AdverbDevaList { get; set; }
    }

    public class DeclDevaList
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("decl")]
        public string Decl { get; set; }

        [JsonProperty("declRoma")]
        public string DeclRoma { get; set; }

        [JsonProperty("singular")]
        public string Singular { get; set; }

        /// <summary>
        /// Singular and dual have three slots, plural only two.
        /// </summary>
        [JsonProperty("singular2")]
        public string Singular2 { get; set; }

        [JsonProperty("singular3")]
        public string Singular3 { get; set; }

        [JsonProperty("dual")]
        public string Dual { get; set; }

        [JsonProperty("dual2")]
        public string Dual2 { get; set; }

        [JsonProperty("dual3")]
        public string Dual3 { get; set; }

        [JsonProperty("plural")]
        public string Plural { get; set; }

        [JsonProperty("plural2")]
        public string Plural2 { get; set; }

        [JsonProperty("declNum")]
        public int DeclNum { get; set; }
    }

    public class AdverbDevaList
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("form")]
        public string Form { get; set; }

        [JsonProperty("word")]
        public string Word { get; set; }
    }

    public class SimpleDeclension
    {
        /// <summary>
        /// No JsonProperty attributes, so Newtonsoft would use the property names themselves as
        /// keys.
        /// </summary>
        public string Case { get; set; }

        public string Singular { get; set; }

        public string Dual { get; set; }

        public string Plural { get; set; }
    }
}
