/*
 * Holds the fields of a license request, each serialized under the JSON name in its attribute.
 * AppKey can be set only from inside this assembly.
 */
using PelneRel.Database.Models;

namespace PelneRel.Api.License
{
    public class LicenseRequest
    {
        [Newtonsoft.Json.JsonProperty("App")]
        public AppNameEnum App { get; set; }

        [Newtonsoft.Json.JsonProperty("AppLicenseKey")]
        public string AppLicenseKey { get; set; }

        [Newtonsoft.Json.JsonProperty("AppVersion")]
        public string AppVersion { get; set; }

        [Newtonsoft.Json.JsonProperty("AppKey")]
        public string AppKey { get; internal set; }
    }
}
