/*
 * A message handler that copies every header of the current incoming ASP.NET Core request whose
 * name starts with the shared prefix onto each outgoing request. The request then goes on to the
 * next handler in the chain.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Notification.Common.Client.HttpHandlers
{
    public class RequestHeaderHandler : DelegatingHandler
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public RequestHeaderHandler(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // When no HTTP request is active, HttpContext is null and nothing is copied.
            if (_httpContextAccessor?.HttpContext != null)
            {
                var context = _httpContextAccessor.HttpContext;

                // The prefix match ignores case, so a header spelled in lowercase is forwarded as
                // well.
                var requiredHeaders =
                    context.Request.Headers.Where(header => header.Key.StartsWith(Constants.UiPathHeaderStartsWith, StringComparison.OrdinalIgnoreCase))
                        .ToList();

                foreach (var header in requiredHeaders)
                {
                    // A header with several values is sent as one comma-joined string, the result
                    // of StringValues.ToString.
                    request.Headers.Add(header.Key, header.Value.ToString());
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
