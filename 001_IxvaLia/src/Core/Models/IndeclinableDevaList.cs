/*
 * JSON row for an indeclinable form, using AdverbDevaList's id, form and word keys plus an integer
 * clas.
 */
using Newtonsoft.Json;

namespace IxvaLia.Core.Models
{
    public class IndeclinableDevaList
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("form")]
        public string Form { get; set; }

        [JsonProperty("word")]
        public string Word { get; set; }

        [JsonProperty("clas")]
        public int Clas { get; set; }
    }
}
