using System.Text.Json;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Reads and writes the JSON files that a project keeps beside its project file (mocking and test manager
    /// settings): indented when written, property names matched without regard to case when read.
    /// </summary>
    public static class JsonProjectParser
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true
        };

        public static string SerializeObject(object value) => JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), Options);

        public static T DeserializeObject<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
