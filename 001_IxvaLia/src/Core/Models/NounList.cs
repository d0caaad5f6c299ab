/*
 * JSON entry for a noun. It lists the base, plain and filled spellings under deva and roma keys,
 * the grammar attributes as strings, the word it comes from, and declension and adverb rows for
 * both scripts.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace IxvaLia.Core.Models
{
    public class NounList
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("devabase")]
        public string Devabase { get; set; }

        [JsonProperty("deva")]
        public string Deva { get; set; }

        [JsonProperty("devafilled")]
        public string Devafilled { get; set; }

        [JsonProperty("romabase")]
        public string Romabase { get; set; }

        [JsonProperty("roma")]
        public string Roma { get; set; }

        [JsonProperty("romafilled")]
        public string Romafilled { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("adj")]
        public string Adj { get; set; }

        /// <summary>
        /// A string here, whereas Declension types the same key as object.
        /// </summary>
        [JsonProperty("participle")]
        public string Participle { get; set; }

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
        /// The roma rows reuse DeclDevaList, so both scripts share one row shape and differ only in
        /// content.
        /// </summary>
        [JsonProperty("declRomaList")]
        public ObservableCollection<DeclDevaList> DeclRomaList { get; set; }

        [JsonProperty("declDevaList")]
        public ObservableCollection<DeclDevaList> DeclDevaList { get; set; }

        [JsonProperty("adverbDevaList")]
        public ObservableCollection<AdverbDevaList> AdverbDevaList { get; set; }

        /// <summary>
        /// Likewise reuses AdverbDevaList for the roma adverb rows.
        /// </summary>
        [JsonProperty("adverbRomaList")]
        public ObservableCollection<AdverbDevaList> AdverbRomaList { get; set; }
    }
}
