using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    /// <summary>
    /// A redirect URI is valid when it is one of the client's URIs, when it matches one of them
    /// that holds "*" wildcards (a "*" stands for any run of characters, case ignored), or when it
    /// matches the RedirectUriRegexPattern setting.
    /// </summary>
    public class WildcardRedirectUriValidator : StrictRedirectUriValidator
    {
        private readonly Regex _allowedPattern;

        public WildcardRedirectUriValidator(IOptions<AppSettings> settings)
        {
            var pattern = settings.Value.RedirectUriRegexPattern;
            _allowedPattern = string.IsNullOrEmpty(pattern) ? null : new Regex(pattern, RegexOptions.IgnoreCase);
        }

        public override async Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client)
        {
            return await base.IsRedirectUriValidAsync(requestedUri, client)
                || MatchesWildcard(requestedUri, client.RedirectUris.ToArray());
        }

        public override async Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client)
        {
            return await base.IsPostLogoutRedirectUriValidAsync(requestedUri, client)
                || MatchesWildcard(requestedUri, client.PostLogoutRedirectUris.ToArray());
        }

        private bool MatchesWildcard(string requestedUri, string[] clientUris)
        {
            if (string.IsNullOrEmpty(requestedUri))
            {
                return false;
            }

            if (clientUris.Where(uri => uri.Contains('*')).Any(uri => WildcardToRegex(uri).IsMatch(requestedUri)))
            {
                return true;
            }

            return _allowedPattern?.IsMatch(requestedUri) == true;
        }

        internal static Regex WildcardToRegex(string uri)
        {
            return new Regex("^" + Regex.Escape(uri).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
        }
    }
}
