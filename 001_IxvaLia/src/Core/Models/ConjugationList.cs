/*
 * Holds one verb's conjugation data as read from JSON. Each property is filled from the key named
 * in its JsonProperty attribute, and the three lists are observable collections.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace IxvaLia.Core.Models
{
    public class ConjugationList
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("verb")]
        public string Verb { get; set; }

        [JsonProperty("verbDeva")]
        public string VerbDeva { get; set; }

        [JsonProperty("conjDevaList")]
        public ObservableCollection<ConjDevaList> ConjDevaList { get; set; }

        [JsonProperty("indeclinableDevaList")]
        public ObservableCollection<IndeclinableDevaList> IndeclinableDevaList { get; set; }

        [JsonProperty("participles")]
        public ObservableCollection<Participle> Participles { get; set; }

        /// <summary>
        /// The JSON key "classesInMonier" fills Groups, so changing this attribute string stops the
        /// property from being filled, whatever the property is called.
        /// </summary>
        [JsonProperty("classesInMonier")]
        public string Groups { get; set; }
    }
}
