using System;
using Newtonsoft.Json.Linq;

namespace UiPath.WebAppDotNetHook
{
    /// <summary>
    /// JSON in and out of the shared request types. Typed values go through System.Text.Json, so
    /// the JsonPropertyName names of the shared types hold; raw trees are JObjects. The To methods
    /// return false, with a default value, for text that does not parse.
    /// </summary>
    static class JsonTools
    {
        public static bool JsonTo<T>(string json, out T value)
        {
            value = default;
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            try
            {
                value = System.Text.Json.JsonSerializer.Deserialize<T>(json);
                return value != null;
            }
            catch (System.Text.Json.JsonException)
            {
                return false;
            }
        }

        public static bool JsonTo(string json, out JObject value)
        {
            value = null;
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            try
            {
                value = JObject.Parse(json);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }

        public static bool JObjectTo<T>(JObject jo, out T value)
        {
            if (jo == null)
            {
                value = default;
                return false;
            }
            return JsonTo(jo.ToString(Newtonsoft.Json.Formatting.None), out value);
        }

        public static bool ObjectToJson(object value, out string json)
        {
            json = System.Text.Json.JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object));
            return true;
        }

        public static JObject JObjectFrom(object value)
        {
            ObjectToJson(value, out string json);
            return JObject.Parse(json);
        }

        /// <summary>
        /// Merges source into target; values of source win.
        /// </summary>
        public static bool Merge(JObject target, JObject source)
        {
            if (target == null || source == null)
            {
                return false;
            }
            target.Merge(source);
            return true;
        }
    }
}
