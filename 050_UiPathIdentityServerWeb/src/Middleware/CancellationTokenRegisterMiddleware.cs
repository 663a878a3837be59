/*
 * Puts each request's abort token into a shared async-local slot while the rest of the pipeline
 * runs, so code further down can read it without it being passed along.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using UiPath.IdentityServer.Application.Services;

namespace UiPath.IdentityServer.Web.Middleware
{
    public class CancellationTokenRegisterMiddleware
    {
        private readonly RequestDelegate _next;

        public CancellationTokenRegisterMiddleware(RequestDelegate next)
        {
            this._next = next;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            CancellationTokenProvider.AsyncLocalCancellationToken.Value = httpContext.RequestAborted;
            try
            {
                await _next.Invoke(httpContext);
            }
            finally
            {
                // The slot is cleared in finally, so it no longer holds the token once the request
                // ends, even when later middleware throws.
                CancellationTokenProvider.AsyncLocalCancellationToken.Value = null;
            }
        }
    }
}
