/*
 * Serializes objects to JSON using web defaults, which give camelCase names, with enums written as
 * their names rather than numbers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PartitionMerge.Helper
{
    public static class SerializationHelper
    {
        private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        public static string Serialize(object payload)
        {
            return JsonSerializer.Serialize(payload, Options);
        }

        /// <summary>
        /// Extension method that wraps the JSON in UTF-8 StringContent with the application/json
        /// media type.
        /// </summary>
        public static StringContent AsJsonStringContent(this object payload)
        {
            return new StringContent(Serialize(payload), System.Text.Encoding.UTF8, "application/json");
        }
    }
}
