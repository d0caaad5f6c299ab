/*
 * JSON record linking a participle form to its noun, gender, participle name, verb, conjugation
 * type and class.
 */
using Newtonsoft.Json;

namespace IxvaLia.Core.Models
{
	public class Participle
	{
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Key names differ from property names here (nounDeva to Noun, clazz to Group), so any
        /// rename must keep the attribute strings.
        /// </summary>
        [JsonProperty("nounDeva")]
        public string Noun { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("participleName")]
        public string ParticipleName { get; set; }

        [JsonProperty("verbInLink")]
        public string VerbInLink { get; set; }

        [JsonProperty("conjugation")]
        public string ConjugationType { get; set; }

        [JsonProperty("clazz")]
        public int Group { get; set; }
    }
}
