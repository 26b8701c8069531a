/*
 * Defines shapes for JSON responses: a list of document configurations with its total count, and
 * payment types. Each property is bound to its JSON name by an attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelneRel.Api.Models
{
    public class ApiloDocumentSeries
    {
        [JsonProperty("documentConfigs")]
        public List<DocumentConfig> DocumentConfigs { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }
    }

    public class DocumentConfig
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Type and status arrive as numbers and are kept as raw integers, with no mapping done
        /// here.
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("status")]
        public int Status { get; set; }
    }
    public class ApiloPaymentType
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
