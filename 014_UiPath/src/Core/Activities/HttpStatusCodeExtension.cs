/*
 * Turns a failed HTTP response into an OrchestratorHttpException. The message is taken from the
 * response body when that body is JSON with usable fields. Otherwise it falls back to the reason
 * phrase plus a resource hint chosen by status code. Successful responses return without the body
 * being read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public static class HttpStatusCodeExtension
    {
        /// <summary>
        /// Throws an exception if the <see cref="HttpResponseMessage.IsSuccessStatusCode"/> property for the HTTP response is false with the orchestrator error message in the response.
        /// </summary>
        /// <param name="response">The HTTP response message to check for success - example return value from HttpClient.PostAsync.</param>
        public static void OrchestratorEnsureStatusCode(this HttpResponseMessage response)
        {          
            if (response.IsSuccessStatusCode)
            {
                return;
            }
            
            JObject content = null;
            string message = null;

            // The body is read by blocking on Result. The raw text is kept so the NotFound case
            // can use it even when it is not JSON.
            var contentJson = response.Content.ReadAsStringAsync().Result; 
            string messageToAppend;
            try
            {
                if (!string.IsNullOrEmpty(contentJson))
                {
                    try
                    {
                        content = JsonConvert.DeserializeObject<JObject>(contentJson);
                    }
                    catch
                    {
                        System.Diagnostics.Trace.WriteLine("Response content is not JSON.");
                    }

                    if (content != null)
                    {
                        // With both fields present, the message becomes the message text followed
                        // by " Error code: " and the code, for example "Denied Error code: 5".
                        // "details" is used only when "errorCode" is absent, and it then replaces
                        // any "message" text.
                        if (content["message"] != null) message = content["message"]?.ToString() ?? "";
                        if (content["errorCode"] != null) message += string.Format(" Error code: {0}", content["errorCode"]);
                        else if (content["details"] != null) message = content["details"].ToString();
                    }
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine($"Failed get the orchestrator error result from error response content, reason: {ex.ToString()}");
            }

            messageToAppend = null;
            // The reason phrase is used only when the body yielded no text, and the
            // status-specific hints below are added only on this path.
            if (string.IsNullOrEmpty(message))
            {
                message = response.ReasonPhrase;

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    messageToAppend = Resources.OrchestratorCompatibility;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    messageToAppend = Resources.RobotUnauthorized;
                }

                if(response.StatusCode == HttpStatusCode.NotFound)
                {
                    // For 404, a hint is appended when the body parsed as JSON or looks like
                    // markup (it starts with "<" and ends with ">"). Any other body text replaces
                    // the reason phrase as the message.
                    if (content != null || (contentJson.StartsWith("<") && contentJson.EndsWith(">")))
                    {
                        messageToAppend = Resources.OrchestratorNotFoundMessage;
                    }
                    else
                    {
                        message = contentJson;
                    }
                }
            }

            // The hint goes on a new line after the main message.
            if (messageToAppend != null)
                message += Environment.NewLine + messageToAppend;

            throw new OrchestratorHttpException(message, response.StatusCode);
        }
    }
}
