/*
 * A Newtonsoft.Json converter that trims surrounding whitespace from strings while reading. For
 * whole JSON objects, it strips whitespace around quotes by reworking their compact text with
 * regular expressions. Arrays and other scalar tokens pass through unchanged, and writing is left
 * to the default serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;

namespace UiPath.TestManagementHub.TestManagement.JsonConverters
{

    /// <summary>
    /// Trims all input values (type string) when used. 
    /// Removes leading and trailing whitespace.
    /// Applies to JObjects too
    /// </summary>
    public class TrimInputValueConverter : JsonConverter
    {

        /// <summary>
        /// Matching object as well means members typed as plain object also pass through here;
        /// non-string scalar tokens come back as the reader's raw value.
        /// </summary>
        public override bool CanConvert(Type objectType) 
        {
            return (objectType == typeof(string) || objectType == typeof(object) || objectType == typeof(JObject));
        }

        public override bool CanWrite
        {
            // With CanWrite false, the serializer never calls WriteJson, so output comes from
            // default serialization.
            get { return false; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null: return null;
                // A string token with no value becomes an empty string.
                case JsonToken.String: return (reader.Value != null ? (reader.Value as string)!.Trim() : string.Empty);

                case JsonToken.StartObject:
                    JObject jObject = JObject.Load(reader);
                    string json = jObject.ToString(Formatting.None);
                    // Traced on {"a":"  x  "}: the first pattern drops whitespace after a colon
                    // and opening quote, giving {"a":"x  "}, and the second drops any whitespace
                    // before a quote, giving {"a":"x"}. Strings not preceded by a colon, such as
                    // array elements, lose only their trailing whitespace. Keys lose whitespace
                    // before their closing quote.
                    json = Regex.Replace(json, @":""\s+", ":\"", RegexOptions.None);
                    json = Regex.Replace(json, @"\s+""", "\"", RegexOptions.None);
                    return JObject.Parse(json);

                case JsonToken.StartArray: return JArray.Load(reader);

                default: return reader.Value;
            }
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else
            {
                bool isString = value is string;
                bool isObject = value is JObject;
                if (isString)
                {
                    writer.WriteValue((value as string)!.Trim());
                }
                else if (isObject)
                {
                    // A JObject is written as a single JSON string holding its compact text, not
                    // as a nested object.
                    string json = (value as JObject)!.ToString(Formatting.None);
                    writer.WriteValue(json);
                }
                else
                {
                    writer.WriteValue(value);
                }
            }
        }
    }
}
