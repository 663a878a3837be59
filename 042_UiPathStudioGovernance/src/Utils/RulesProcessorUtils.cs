/*
 * Reads boolean rule values from JSON tokens and merges single key/value pairs into a JObject,
 * with arrays merged as a union.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace UiPath.Studio.Governance.Utils
{
    public static class RulesProcessorUtils
    {
        private static readonly JsonMergeSettings _mergeSettings = new JsonMergeSettings
        {
            MergeArrayHandling = MergeArrayHandling.Union,
        };

        public static bool EvalutateBoolRule(JToken rule)
        {
            // A missing token, JSON null or empty text gives false; other values go through
            // ToObject<bool>, which throws for text that is not a boolean.
            return rule != null && !string.IsNullOrEmpty(rule.ToString()) && rule.ToObject<bool>();
        }

        public static bool? EvalutateNullableBoolRule(Newtonsoft.Json.Linq.JToken rule)
        {
            // Same checks as EvalutateBoolRule, but a missing or empty rule yields null instead of
            // false.
            return rule != null && !string.IsNullOrEmpty(rule.ToString()) ? rule?.ToObject<bool>() : null;
        }

        public static void MergeValueIn(this JObject root, string key, bool? value)
        {
            var jsonObject = new JObject();
            jsonObject[key] = value;
            // Merge replaces an existing value under key; with the default null handling a null
            // value does not overwrite one already there.
            root.Merge(jsonObject, _mergeSettings);
        }

        public static void MergeValueIn(this JObject root, string key, bool value)
        {
            var jsonObject = new JObject();
            jsonObject[key] = value;
            root.Merge(jsonObject, _mergeSettings);
        }

        public static void MergeValueIn(this JObject root, string key, string value)
        {
            var jsonObject = new JObject();
            jsonObject[key] = value;
            root.Merge(jsonObject, _mergeSettings);
        }
    }
}
