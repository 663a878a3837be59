/*
 * Sends a JSON POST to one fixed recommendation endpoint and turns the JSON reply into the
 * caller's type. Both public methods first call BuildHttpWebRequest, which sets the headers and
 * timeout and writes the whole serialized body before returning. They then ask for the response
 * and deserialize it, and differ only in how they handle cancellation and whether they dispose the
 * response.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.ActivityRecommendation
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class OnlineRecommendationsWebClient : IOnlineRecommendationsWebClient
    {
        private readonly string _url;
        private readonly int _timeout;
        private readonly string _apiKey;

        public OnlineRecommendationsWebClient(string url, int timeout, string apiKey)
        {
            _url = url;
            _timeout = timeout;
            _apiKey = apiKey;
        }

        public async Task<T> RequestResponse<T>(object requestData, CancellationToken ct)
        {
            var webRequest = BuildHttpWebRequest(requestData);
            string responseString = null;
            // Cancelling the token aborts the in-flight request, which makes GetResponseAsync
            // throw; the registration is disposed after the read, so a later cancel no longer
            // touches this request.
            using (ct.Register(webRequest.Abort))
            {
                try
                {
                    var webResponse = await webRequest.GetResponseAsync();
                    responseString = new StreamReader((webResponse as HttpWebResponse).GetResponseStream()).ReadToEnd();
                }
                catch (Exception)
                {
                    // After cancellation the failure is swallowed, responseString stays null and
                    // that null goes on to the parser; any other failure reaches the caller
                    // unchanged.
                    if (!ct.IsCancellationRequested)
                    {
                        throw;
                    }
                }
            }

            return JsonParser.DeserializeObject<T>(responseString, TypeNameHandling.None);
        }

        public async Task<T> RequestResponseAsync<T>(object requestData)
        {
            var webRequest = BuildHttpWebRequest(requestData);
            string responseString = null;

            using (var webResponse = (HttpWebResponse)await webRequest.GetResponseAsync())
            {
                responseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
            }

            return JsonParser.DeserializeObject<T>(responseString, TypeNameHandling.None);
        }

        private HttpWebRequest BuildHttpWebRequest(object requestData)
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.ContentType = "application/json";
            request.Method = "POST";
            request.Headers.Add("X-UIPATH-License", _apiKey);
            request.Timeout = _timeout;

            // Requests are written with TypeNameHandling.Auto, which adds type names where a
            // runtime type differs from the declared one, while replies are read with None.
            var requestString = JsonParser.SerializeObject(requestData, TypeNameHandling.Auto, Formatting.None, NullValueHandling.Ignore);
            var data = Encoding.UTF8.GetBytes(requestString);
            // ContentLength is the UTF-8 byte count, not the character count, since non-ASCII
            // characters take more than one byte.
            request.ContentLength = data.Length;

            using (var stream = request.GetRequestStream())
            {
                stream.Write(data,0, data.Length);
            }

            return request;
        }
    }
}
