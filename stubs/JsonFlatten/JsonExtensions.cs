// Stand-in for the JsonFlatten library (not served here): leaf paths in Json.NET's path form.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace JsonFlatten
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Every leaf value (and empty object or array) keyed by its path, e.g. "a.b[0]" or
        /// "['urn:x:y'].c"; null and empty values are left out unless asked for.
        /// </summary>
        public static IDictionary<string, object> Flatten(this JObject jsonObject, bool includeNullAndEmptyValues = true)
        {
            return jsonObject
                .Descendants()
                .Where(token => !token.Children().Any() && token.Type != JTokenType.Property)
                .Where(token => includeNullAndEmptyValues || !IsNullOrEmpty(token))
                .ToDictionary(token => token.Path, token => token is JValue value ? value.Value : token.DeepClone());
        }

        /// <summary>
        /// Builds the object back from paths in the form Flatten gives.
        /// </summary>
        public static JObject Unflatten(this IDictionary<string, object> keyValues)
        {
            var root = new JObject();
            foreach (var pair in keyValues)
            {
                JContainer parent = root;
                var segments = Parse(pair.Key);
                for (var i = 0; i < segments.Count; i++)
                {
                    var last = i == segments.Count - 1;
                    var next = last ? (pair.Value is JToken token ? token : new JValue(pair.Value)) : (segments[i + 1] is int ? new JArray() : new JObject());
                    parent = Step(parent, segments[i], next, last);
                }
            }

            return root;
        }

        private static bool IsNullOrEmpty(JToken token)
            => token.Type == JTokenType.Null
               || token.Type == JTokenType.String && string.IsNullOrEmpty((string)token)
               || (token.Type == JTokenType.Array || token.Type == JTokenType.Object) && !token.HasValues;

        private static JContainer Step(JContainer parent, object segment, JToken next, bool last)
        {
            if (segment is int index)
            {
                var array = (JArray)parent;
                while (array.Count <= index)
                {
                    array.Add(JValue.CreateNull());
                }

                if (last || array[index].Type == JTokenType.Null)
                {
                    array[index] = next;
                }

                return array[index] as JContainer;
            }

            var obj = (JObject)parent;
            var name = (string)segment;
            if (last || obj[name] == null)
            {
                obj[name] = next;
            }

            return obj[name] as JContainer;
        }

        private static List<object> Parse(string path)
        {
            var segments = new List<object>();
            var i = 0;
            while (i < path.Length)
            {
                if (path[i] == '.')
                {
                    i++;
                }
                else if (path.Substring(i).StartsWith("['"))
                {
                    var end = path.IndexOf("']", i + 2);
                    segments.Add(path.Substring(i + 2, end - i - 2));
                    i = end + 2;
                }
                else if (path[i] == '[')
                {
                    var end = path.IndexOf(']', i);
                    segments.Add(int.Parse(path.Substring(i + 1, end - i - 1)));
                    i = end + 1;
                }
                else
                {
                    var end = path.IndexOfAny(new[] { '.', '[' }, i);
                    end = end < 0 ? path.Length : end;
                    segments.Add(path.Substring(i, end - i));
                    i = end;
                }
            }

            return segments;
        }
    }
}
