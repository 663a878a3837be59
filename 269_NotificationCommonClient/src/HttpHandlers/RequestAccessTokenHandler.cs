/*
 * A message handler that copies the Authorization header of the current incoming ASP.NET Core
 * request onto each outgoing request. This lets a downstream call carry the caller's own
 * credentials. The request then goes on to the next handler in the chain.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Notification.Common.Client.HttpHandlers
{
    public class RequestAccessTokenHandler : DelegatingHandler
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public RequestAccessTokenHandler(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // Outside an active HTTP request HttpContext is null, and the request goes out without
            // any copied header.
            if (_httpContextAccessor?.HttpContext != null)
            {
                var context = _httpContextAccessor.HttpContext;

                // The name is compared without regard to case, so a lowercase authorization header
                // is copied too.
                var requiredHeaders =
                    context.Request.Headers.Where(header => header.Key.Equals(
                            Constants.AuthorizationHeader, StringComparison.OrdinalIgnoreCase))
                        .ToList();

                foreach (var header in requiredHeaders)
                {
                    // StringValues.ToString joins several values with commas into one string.
                    request.Headers.Add(header.Key, header.Value.ToString());
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
