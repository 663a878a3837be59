/*
 * Reads the named authorization header from an ASP.NET Core request, parses only its first value,
 * and reports whether that value uses the Bearer scheme, ignoring case.
 */
using System.Net.Http.Headers;
using System.Linq;
using static System.StringComparison;
using Microsoft.AspNetCore.Http;

namespace UiPath.Orchestrator.Security.Auth
{
    public static class BearerAuthenticationHelper
    {
        public static bool HasBearerAuthentication(this HttpRequest request, string authorizationHeaderName, out AuthenticationHeaderValue authenticationHeader)
        {
            authenticationHeader = null;
            if (request.Headers.TryGetValue(authorizationHeaderName, out Microsoft.Extensions.Primitives.StringValues headerValues)
                && AuthenticationHeaderValue.TryParse(headerValues.FirstOrDefault(), out AuthenticationHeaderValue headerValue))
            {
                authenticationHeader = headerValue;
                // The parsed header stays in the out parameter even when the scheme is not Bearer,
                // so callers can still inspect it.
                return authenticationHeader.Scheme.Equals("Bearer", OrdinalIgnoreCase);
            }

            return false;
        }
    }
}
