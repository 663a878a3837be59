using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Core.Helpers
{
    public static class JsonHelper
    {
        /// <summary>
        /// True for no text, blank text, or JSON that holds nothing: null, an empty array or an
        /// empty object.
        /// </summary>
        public static bool IsEmptyToken(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return true;
            }

            try
            {
                var token = JToken.Parse(json);
                return token.Type == JTokenType.Null || (token is JContainer container && !container.HasValues);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }
    }
}
