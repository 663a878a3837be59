using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Core.Activities
{
    internal static class HttpStatusCodeExtension
    {
        /// <summary>
        /// Throws when the server's answer is no success, with the server's error message (its code
        /// appended, or its details instead), else the reason phrase.
        /// </summary>
        public static async Task OrchestratorEnsureStatusCodeAsync(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return;
            string message = null;
            var contentJson = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            if (!string.IsNullOrEmpty(contentJson))
            {
                try
                {
                    var content = JsonConvert.DeserializeObject<JObject>(contentJson);
                    if (content?["message"] != null) message = content["message"].ToString();
                    if (content?["errorCode"] != null) message += string.Format(" Error code: {0}", content["errorCode"]);
                    else if (content?["details"] != null) message = content["details"].ToString();
                }
                catch (JsonException)
                {
                    // Not JSON: the reason phrase is the message.
                }
            }
            if (string.IsNullOrEmpty(message))
                message = response.ReasonPhrase;
            throw new HttpRequestException(message, null, response.StatusCode);
        }
    }
}
