using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.CV
{
    /// <summary>
    /// JSON of the CV server's requests and answers; names without their own JSON name go camel-case.
    /// </summary>
    internal static class Json
    {
        public static T Deserialize<T>(string json, bool camelCase)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings(camelCase, false));
        }

        public static string Serialize(object data, bool camelCase, bool indented)
        {
            return JsonConvert.SerializeObject(data, Settings(camelCase, indented));
        }

        private static JsonSerializerSettings Settings(bool camelCase, bool indented)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = camelCase ? new CamelCasePropertyNamesContractResolver() : new DefaultContractResolver(),
                Formatting = indented ? Formatting.Indented : Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
            };
        }
    }
}
