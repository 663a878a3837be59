/*
 * Request handler that adds a bearer token for the "Orchestrator AiFabric" scope. On a 401
 * response it disposes that response, copies the request, fetches a token with the refresh
 * argument set to true, and sends exactly one retry. A 501 response from either attempt becomes a
 * DUApiException; every other status is returned to the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UiPath.DU.Integration.Orchestrator;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal class PlatformAuthRequestHandler : IRequestHandler
    {
        private readonly IAccessProvider _accessProvider;

        public PlatformAuthRequestHandler(IAccessProvider accessProvider)
        {
            Check.NotNull(accessProvider, nameof(accessProvider));
            _accessProvider = accessProvider;
        }
        
        public async Task<HttpResponseMessage> HandleRequest(HttpRequestMessage requestMessage, Func<HttpRequestMessage, Task<HttpResponseMessage>> requestSender)
        {
            // The first attempt passes false; the retry below passes true.
            string authToken = await _accessProvider.GetAccessTokenAsync("Orchestrator AiFabric", false);
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            var responseMessage = await requestSender(requestMessage);
            if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
            {
                responseMessage?.Dispose();
                // HttpClient does not send the same HttpRequestMessage twice, so the retry uses a
                // copy. The copy is disposed once its response has been received.
                using (var newRequest = await CopyRequest(requestMessage))
                {
                    authToken = await _accessProvider.GetAccessTokenAsync(
                        "Orchestrator AiFabric", 
                        true);
                    newRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                    responseMessage = await requestSender(newRequest);
                }
            }

            if (responseMessage.StatusCode == HttpStatusCode.NotImplemented)
            {
                throw new DUApiException(Properties.UiPath_IntelligentOCR_Activities.AuthTokenRequestFailedErrorMessage);
            }

            return responseMessage;
        }

        private async Task<HttpRequestMessage> CopyRequest(HttpRequestMessage requestMessage)
        {
            var ms = default(System.IO.MemoryStream);
            var streamContent = default(StreamContent);
            var newRequest = new HttpRequestMessage(requestMessage.Method, requestMessage.RequestUri);
            try
            {
                if (requestMessage.Headers != null)
                {
                    foreach (var header in requestMessage.Headers)
                    {
                        // This also copies the stale Authorization header, which the caller
                        // overwrites before resending.
                        newRequest.Headers.Add(header.Key, header.Value);
                    }
                }
                if (requestMessage.Content != null)
                {
                    ms = new System.IO.MemoryStream();
                    // The whole body is buffered into memory, and the stream is rewound so the
                    // copy sends it from the start.
                    await requestMessage.Content.CopyToAsync(ms);
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    streamContent = new StreamContent(ms);
                    newRequest.Content = streamContent;
                    if (requestMessage.Content.Headers != null)
                    {
                        foreach (var header in requestMessage.Content.Headers)
                        {
                            // Content headers such as Content-Type belong to the content, so they
                            // must be copied separately onto the new StreamContent.
                            newRequest.Content.Headers.Add(header.Key, header.Value);
                        }
                    }
                }

                return newRequest;
            }
            catch
            {
                // On failure, every partly built object is disposed before rethrowing. On success,
                // ownership of the stream passes to the returned request.
                ms?.Dispose();
                streamContent?.Dispose();
                newRequest?.Dispose();
                
                throw;
            }
        }
    }
}
