/*
 * Delegating handler that copies the bearer token of a request that passed through it into a
 * shared StringBuilder, so other code can read the token actually sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CommandLine.Core.IdentityHandlers.Handlers
{
    public class ExtractAccessTokenHandler : DelegatingHandler
    {
        private readonly StringBuilder _accessToken;

        public ExtractAccessTokenHandler(HttpMessageHandler innerHandler, StringBuilder accessToken) : base(innerHandler)
        {
            _accessToken = accessToken;
        }

        /// <summary>
        /// After the inner handler answers, any response except 401 whose request carried an
        /// Authorization header updates the builder. The first seven characters, the length of
        /// "Bearer ", are cut off; for example, "Bearer abc" stores "abc". A null header, or one no
        /// longer than that prefix, leaves the builder unchanged. Clear comes before Append so that
        /// the old token is replaced, not extended.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);

            if (response.StatusCode != HttpStatusCode.Unauthorized &&
                request.Headers.TryGetValues("Authorization", out var headers))
            {
                var header = headers.FirstOrDefault();
                if (header is null || header.Length <= "Bearer ".Length) {
                    return response;
                }

                _accessToken.Clear();
                _accessToken.Append(header.AsSpan("Bearer ".Length));
            }

            return response;
        }
    }
}
