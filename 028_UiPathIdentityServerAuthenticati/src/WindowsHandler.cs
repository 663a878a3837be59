/*
 * Performs Windows sign-in as a remote-authentication round trip. A challenge redirects the
 * browser to the callback path on the current host, with the authentication properties protected
 * in the state query value. When the callback request arrives, the base class calls
 * HandleRemoteAuthenticateAsync. That method asks the IIS Windows scheme for the user and issues a
 * 401 challenge if there is none. It then restores the properties from the state and returns a
 * ticket holding only SID and name claims.
 */
using System;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Server.IIS;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace UiPath.IdentityServer.Authentication.Windows
{
    internal class WindowsHandler : RemoteAuthenticationHandler<WindowsOptions>
    {
        private const string StateQueryParameter = "state";

        public WindowsHandler(IOptionsMonitor<WindowsOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock)
            : base(options, logger, encoder, clock)
        {
        }
        
        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            var redirectUri = BuildRedirectUri(Options.CallbackPath);
            
            Logger.LogTrace("Starting Windows challange. Redirecting to {redirectUrl}", redirectUri);

            // The state value is the only link between challenge and callback, so both sides must
            // use the same StateDataFormat.
            redirectUri = QueryHelpers.AddQueryString(redirectUri, StateQueryParameter, Options.StateDataFormat.Protect(properties));

            Context.Response.Redirect(redirectUri);

            return Task.CompletedTask;
        }

        protected override async Task<HandleRequestResult> HandleRemoteAuthenticateAsync()
        {
            Logger.LogTrace("Starting windows autenticate async.");
            var result = await Context.AuthenticateAsync(IISServerDefaults.AuthenticationScheme);

            // No principal means the browser has not yet negotiated Windows credentials for this
            // request.
            if (result.Principal == null)
            {
                Logger.LogDebug("User is not authenticated with windows, starting 401 challenge.");
                await Context.ChallengeAsync(IISServerDefaults.AuthenticationScheme);
                // Handle stops further processing, so the 401 reaches the browser, which retries
                // the same callback URL with the state still attached.
                return HandleRequestResult.Handle();
            }

            var windowsPrincipal = result.Principal;
            var properties = ParseAuthenticationPropsFromState();
            
            if (properties == null)
            {
                Logger.LogDebug("Failed to unprotect Windows authentication properties.");
                return HandleRequestResult.Fail("The authentication state was missing or invalid.");
            }

            var claimsIdentity = new ClaimsIdentity(ClaimsIssuer);

            // The primary SID becomes NameIdentifier, the stable user key, and the account name
            // becomes Name; both name the IIS scheme as issuer.
            var sid = windowsPrincipal.FindFirst(ClaimTypes.PrimarySid)?.Value;
            Logger.LogDebug("Logged in as {username} with sid {sid}", windowsPrincipal.Identity.Name, sid);

            claimsIdentity.AddClaim(new Claim(
                ClaimTypes.NameIdentifier,
                sid,
                ClaimValueTypes.String,
                IISServerDefaults.AuthenticationScheme));

            claimsIdentity.AddClaim(new Claim(
                ClaimTypes.Name,
                windowsPrincipal.Identity.Name,
                ClaimValueTypes.String,
                IISServerDefaults.AuthenticationScheme));

            var identity = new ClaimsPrincipal(claimsIdentity);
            return HandleRequestResult.Success(new AuthenticationTicket(identity, properties, Scheme.Name));
        }

        private AuthenticationProperties ParseAuthenticationPropsFromState()
        {
            // Casting StringValues gives null when the parameter is absent and joins repeated
            // values with commas.
            var state = (string)Request.Query[StateQueryParameter];
            return Options.StateDataFormat.Unprotect(state);
        }
    }
}
