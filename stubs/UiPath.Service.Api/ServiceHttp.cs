// Stand-in for the robot service's client helpers (not served here): the bearer-token HTTP handler
// and the user-agent value.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Service.Api
{
    /// <summary>Sends each request with the bearer token; an unauthorized answer gets one retry with a refreshed token.</summary>
    public class BearerTokenHandler : DelegatingHandler
    {
        private readonly Func<bool, CancellationToken, Task<string>> _getToken;

        public BearerTokenHandler(Func<bool, CancellationToken, Task<string>> getToken) : base(new HttpClientHandler()) => _getToken = getToken;

        /// <summary>Over the given handler; a null token sends the request without one.</summary>
        public BearerTokenHandler(HttpMessageHandler innerHandler, Func<bool, CancellationToken, Task<string>> getToken) : base(innerHandler) => _getToken = getToken;

        private static AuthenticationHeaderValue Bearer(string token) => token == null ? null : new AuthenticationHeaderValue("Bearer", token);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Authorization = Bearer(await _getToken(false, cancellationToken));
            var response = await base.SendAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.Unauthorized)
                return response;
            response.Dispose();
            request.Headers.Authorization = Bearer(await _getToken(true, cancellationToken));
            return await base.SendAsync(request, cancellationToken);
        }
    }

    public static class UiPathHttpHeaders
    {
        /// <summary>"Name/version", the version that of the program that runs.</summary>
        public static string GetUserAgentValue(string applicationName) =>
            $"{applicationName}/{(Assembly.GetEntryAssembly() ?? typeof(UiPathHttpHeaders).Assembly).GetName().Version}";
    }
}
