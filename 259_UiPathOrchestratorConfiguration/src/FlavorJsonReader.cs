/*
 * Loads the flavors JSON and returns the object for one flavor, with parent flavors resolved. A
 * flavor may name a parent under "_parent", and the parent's settings are merged underneath the
 * flavor's own settings, recursively.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace UiPath.Orchestrator.Configuration
{
    internal static class FlavorJsonReader
    {
        private const string ParentToken = "_parent";

        public static JObject Read(string flavor, Func<Stream> readStream)
        {
            // A blank flavor returns before the stream is opened.
            if (string.IsNullOrWhiteSpace(flavor)) return null;

            // Disposing the readers also disposes the stream returned by readStream.
            using (var streamReader = new StreamReader(readStream()))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                var flavorsConfig = JObject.Load(jsonReader);

                return GetFlavorJObject(flavor, flavorsConfig);
            }
        }

        private static JObject GetFlavorJObject(string name, JObject flavorsConfig)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;

            // Flavor names are matched case-insensitively.
            if (!flavorsConfig.TryGetValue(name, StringComparison.OrdinalIgnoreCase, out var flavorSection)) return null;

            // A flavor without a parent is returned as it is, and a non-object value yields null.
            if (!(flavorSection is JObject obj) || !obj.ContainsKey(ParentToken)) return flavorSection as JObject;

            var parentName = obj[ParentToken].Value<string>();

            // The marker is removed so that it does not appear in the merged result.
            obj.Remove(ParentToken);

            var parentObject = GetFlavorJObject(parentName, flavorsConfig);

            if (parentObject == null) return obj;

            // The child's values override the parent's values. For example, with A =
            // {"_parent":"B","x":1} and B = {"x":0,"y":2}, the result is {"x":1,"y":2}. A parent
            // that is missing leaves the child alone.
            parentObject.Merge(obj);

            return parentObject;
        }
    }
}
