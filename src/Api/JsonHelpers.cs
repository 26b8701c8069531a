/*
 * Deserializes a JSON string into T in two steps. The text is first loaded into a token tree under
 * a chosen policy for repeated property names, and that tree is then converted with a serializer
 * built from the given settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace PelneRel.Api
{
    public static class JsonHelpers
    {
        public static T DeserializeObject<T>(string json, JsonSerializerSettings settings, DuplicatePropertyNameHandling duplicateHandling = DuplicatePropertyNameHandling.Ignore)
        {
            JsonSerializer serializer = JsonSerializer.CreateDefault(settings);
            using (StringReader reader = new StringReader(json))
            using (JsonTextReader jsonReader = new JsonTextReader(reader))
            {
                // Date-like strings stay plain strings in the token tree, so only the serializer's
                // own settings decide how dates become values.
                jsonReader.DateParseHandling = DateParseHandling.None;
                JsonLoadSettings loadSettings = new JsonLoadSettings { DuplicatePropertyNameHandling = duplicateHandling };
                return JToken.ReadFrom(jsonReader, loadSettings).ToObject<T>(serializer);
            }
        }
    }

}
