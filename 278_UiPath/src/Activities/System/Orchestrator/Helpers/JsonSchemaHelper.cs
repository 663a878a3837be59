/*
 * Maps JSON Schema type names to .NET types and reads a property's default value from a simplified
 * schema, converting it to a requested type. The two small classes hold only the parts of a schema
 * these helpers read: the required names and, for each property, its type and default as strings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Activities.System.Orchestrator.Helpers
{
    internal static class JsonSchemaHelper
    {
        public static Type GetTypeFromJsonSchema(string type)
        {
            // "null" maps to string, and any name not listed, including a different casing or a
            // null input, gives null.
            return type switch
            {
                "string" => typeof(string),
                "number" => typeof(double),
                "integer" => typeof(int),
                "object" => typeof(object),
                "array" => typeof(object[]),
                "boolean" => typeof(bool),
                "null" => typeof(string),
                _ => null
            };
        }

        public static object GetDefaultValueFromJsonSchema(JsonSchemaSimplified jsonSchema, string property, Type targetType)
        {
            if (jsonSchema?.Properties?.TryGetValue(property, out var propertySchema) is true)
            {
                var defaultValue = propertySchema?.Default;

                try
                {
                    // The default is stored as a string, so "5" with targetType int becomes 5; a
                    // failed conversion, such as "abc" to int or a null default for a value type,
                    // returns null instead of throwing.
                    return Convert.ChangeType(defaultValue, targetType);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return null;
        }
    }

    internal class JsonSchemaSimplified
    {
        [JsonProperty("required", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<string> Required { get; set; }

        [JsonProperty("properties", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, JsonSchemaProperty> Properties { get; set; }
    }

    internal class JsonSchemaProperty
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("default", NullValueHandling = NullValueHandling.Ignore)]
        public string Default { get; set; }
    }
}
