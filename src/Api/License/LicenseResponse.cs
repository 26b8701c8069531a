/*
 * Holds a license record read from JSON by Newtonsoft.Json, with each property mapped to the JSON
 * key of the same name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelneRel.Api.License;
public class LicenseResponse
{
    [JsonProperty("Name")] public string Name { get; set; }

    [JsonProperty("AppKey")] public string AppKey { get; set; }

    [JsonProperty("Status")] public StatusEnum Status { get; set; }

    [JsonProperty("ValidTo")] public DateTimeOffset ValidTo { get; set; }

    [JsonProperty("Limit")] public int Limit { get; set; }

    [JsonProperty("Message")] public string Message { get; set; }

    /// <summary>
    /// Module names are kept without duplicates, and this stays null when the JSON has no Modules
    /// key.
    /// </summary>
    [JsonProperty("Modules")] public HashSet<string> Modules { get; set; }
}
