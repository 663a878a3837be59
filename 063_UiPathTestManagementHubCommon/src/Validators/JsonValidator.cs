/*
 * Accepts a string as JSON only when, after trimming, it is an object or array that JToken.Parse
 * reads without error.
 */
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.Common.Validators;
    public static class JsonValidator
    {
    public static bool IsValidJson(string json)
    {
        if (json == null) return false;

        json = json.Trim();

        // Top-level scalars such as 42 or "text" are rejected before any parsing, and so is null.
        if ((json.StartsWith("{") && json.EndsWith("}")) || (json.StartsWith("[") && json.EndsWith("]")))
        {
            try
            {
                JToken.Parse(json);
                return true;
            }
            catch
            {
                return false;
            }
        }

        return false;
    }
}
