using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    ///     Helper for HTTP BearerToken requests
    /// </summary>
    internal static class BearerToken
    {
        /// <summary>
        ///     Send an HTTP BearerToken request
        /// </summary>
        /// <param name="sendAsync"></param>
        /// <param name="request"></param>
        /// <param name="tokenFactory"></param>
        /// <returns></returns>
        public static async Task<HttpResponseMessage> SendAsync(
            Func<HttpRequestMessage, Task<HttpResponseMessage>> sendAsync,
            HttpRequestMessage request,
            Func<bool, Task<string>> tokenFactory)
        {
            // The same request object is used for each attempt. Assigning Authorization replaces
            // any earlier bearer header instead of adding a second one.
            async Task<HttpResponseMessage> SendAsync(bool refresh)
            {
                var token = await tokenFactory(refresh);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return await sendAsync(request);
            }

            // Use token by default
            var response = await SendAsync(false);

            // In case of a not authorized response, refresh the token
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Only one retry is made, with refresh set to true. If the retry also gets 401,
                // that response goes back to the caller unchanged.
                response = await SendAsync(true);
            }

            return response;
        }
    }
}
