/*
 * Maps a JSON document series, where either of two JSON names fills DocumentType.
 */
using Newtonsoft.Json;

namespace PelneRel.Api.Models
{
    public class SellasistDocumentSeries
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("document_type")]
        public string DocumentType { get; set; }

        /// <summary>
        /// This private, write-only setter lets a payload that uses "subtype" fill DocumentType. If
        /// both names appear, the one that comes later in the JSON wins.
        /// </summary>
        [JsonProperty("subtype")]
        private string DocumentType2 { set { this.DocumentType = value; } }

        [JsonProperty("number_type")]
        public string NumberType { get; set; }
        [JsonProperty("prefix")]
        public string Prefix { get; set; }
        [JsonProperty("default")]
        public string Default { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
