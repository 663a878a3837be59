/*
 * Extends the standard OpenID Connect handler so that a failed callback whose correlation check
 * fails is answered with a redirect instead of an error. The target is the ReturnUrl query
 * parameter inside the original redirect URI. It is kept only if it is a local path or an http(s)
 * URL on the current host; otherwise the site root is used.
 */
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Security.Auth
{
    public class SystemOpenIdConnectHandler : OpenIdConnectHandler
    {
        private const string ReturnUrlQueryParamName = "ReturnUrl";

        public SystemOpenIdConnectHandler(
            IOptionsMonitor<OpenIdConnectOptions> options,
            ILoggerFactory logger,
            HtmlEncoder htmlEncoder,
            UrlEncoder encoder,
            ISystemClock clock)
            : base(options, logger, htmlEncoder, encoder, clock)
        {
        }

        protected override async Task<HandleRequestResult> HandleRemoteAuthenticateAsync()
        {
            var result = await base.HandleRemoteAuthenticateAsync();

            // Results without a failure pass through untouched.
            if (result?.Failure == null)
            {
                return result;
            }

            // Only failures whose properties fail the correlation check are redirected; other
            // failures are returned as they are.
            if (result?.Properties != null && !ValidateCorrelationId(result.Properties))
            {
                var indexOfQueryString =
                    result.Properties.RedirectUri.IndexOf('?', System.StringComparison.OrdinalIgnoreCase);
                // Example: RedirectUri "/p?ReturnUrl=%2Forch" yields "/orch". A missing query or a
                // missing ReturnUrl key yields "/".
                var redirectUrlQuerystring = QueryHelpers.ParseQuery(indexOfQueryString >= 0
                    ? result.Properties.RedirectUri.Substring(indexOfQueryString)
                    : string.Empty);
                var returnUrl = redirectUrlQuerystring.ContainsKey(ReturnUrlQueryParamName)
                    ? redirectUrlQuerystring[ReturnUrlQueryParamName].FirstOrDefault()
                    : "/";
                if (!IsLocalOrSameHostUrl(returnUrl))
                {
                    returnUrl = "/";
                }

                Response.Redirect(returnUrl);

                // Handle tells the middleware the response is already written, so no failure
                // follows.
                return HandleRequestResult.Handle();
            }

            return result;
        }

        private bool IsLocalOrSameHostUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            if (url[0] == '/')
            {
                // Rejects "//x" and "/\x", which browsers read as another host; "/" and "/orch"
                // pass.
                return url.Length == 1 || (url[1] != '/' && url[1] != '\\');
            }

            // An absolute URL must be http or https, and its authority must match the request host
            // ignoring case. The port counts, so "host:8080" does not match "host".
            return System.Uri.TryCreate(url, System.UriKind.Absolute, out var absoluteUri)
                   && (absoluteUri.Scheme == System.Uri.UriSchemeHttp || absoluteUri.Scheme == System.Uri.UriSchemeHttps)
                   && string.Equals(absoluteUri.Authority, Request.Host.Value, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
