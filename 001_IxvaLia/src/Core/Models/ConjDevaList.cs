/*
 * One row of a verb conjugation table read from JSON: class, tense, voice and person, up to four
 * alternative forms for each number, and the conjugation type.
 */
using Newtonsoft.Json;

namespace IxvaLia.Core.Models
{
    public class ConjDevaList
    {
        /// <summary>
        /// A missing clas key leaves 0, because Newtonsoft keeps defaults for absent keys.
        /// </summary>
        [JsonProperty("clas")]
        public int Clas { get; set; }

        [JsonProperty("tense")]
        public string Tense { get; set; }

        [JsonProperty("voice")]
        public string Voice { get; set; }

        [JsonProperty("person")]
        public string Person { get; set; }

        [JsonProperty("singular")]
        public string Singular { get; set; }

        /// <summary>
        /// Extra alternative forms; unused slots stay null, so readers check each one before
        /// showing it.
        /// </summary>
        [JsonProperty("singular2")]
        public string Singular2 { get; set; }

        [JsonProperty("singular3")]
        public string Singular3 { get; set; }

        [JsonProperty("singular4")]
        public string Singular4 { get; set; }

        [JsonProperty("dual")]
        public string Dual { get; set; }

        [JsonProperty("dual2")]
        public string Dual2 { get; set; }

        [JsonProperty("dual3")]
        public string Dual3 { get; set; }

        [JsonProperty("dual4")]
        public string Dual4 { get; set; }

        [JsonProperty("plural")]
        public string Plural { get; set; }

        [JsonProperty("plural2")]
        public string Plural2 { get; set; }

        [JsonProperty("plural3")]
        public string Plural3 { get; set; }

        [JsonProperty("plural4")]
        public string Plural4 { get; set; }

        /// <summary>
        /// Stored as given; unlike Grammar.ConjugationType, no default replaces a null or empty
        /// value.
        /// </summary>
        [JsonProperty("conjugation")]
        public string ConjugationType { get; set; }
    }
}
