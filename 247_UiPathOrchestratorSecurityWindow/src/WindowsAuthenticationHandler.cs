/*
 * Runs a Windows sign-in that starts with a redirect and ends at a callback. A challenge sends the
 * browser to the callback path, carrying the caller's authentication properties as protected data
 * in the "state" query value. The base handler sends requests on that path to
 * HandleRemoteAuthenticateAsync. That method authenticates through the "Windows" scheme, issuing a
 * 401 challenge first if needed. It then recovers the properties from "state" and returns a ticket
 * holding the Windows claims plus a name-identifier claim taken from the primary SID.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Security.Windows.Authentication
{
	internal class WindowsAuthenticationHandler : RemoteAuthenticationHandler<WindowsAuthenticationOptions>
	{
		private const string StateQueryParameter = "state";

		public WindowsAuthenticationHandler(IOptionsMonitor<WindowsAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock)
			: base(options, logger, encoder, clock)
		{
		}

		protected override Task HandleChallengeAsync(AuthenticationProperties properties)
		{
			// BuildRedirectUri prefixes the request's scheme, host and path base, so the callback
			// stays on the current site.
			var redirectUri = BuildRedirectUri(Options.CallbackPath);
			Logger.LogTrace("Starting Windows challange. Redirecting to {redirectUrl}", redirectUri);

			// The properties, such as the return URL, are protected with StateDataFormat; the
			// callback must unprotect this same value to finish sign-in.
			redirectUri = QueryHelpers.AddQueryString(redirectUri,
				StateQueryParameter,
				Options.StateDataFormat.Protect(properties));

			Context.Response.Redirect(redirectUri);
			return Task.CompletedTask;
		}

		protected override async Task<HandleRequestResult> HandleRemoteAuthenticateAsync()
		{
			Logger.LogTrace("Starting windows autenticate async.");

			var windowsAuthenticated = await this.Context.AuthenticateAsync("Windows");
			if (windowsAuthenticated.Principal == null)
			{
				Logger.LogDebug("User is not authenticated with windows, starting 401 challenge.");
				// Handle() stops further processing so the 401 from the Windows challenge is sent;
				// the browser then retries this same URL, including "state", with credentials.
				await Context.ChallengeAsync("Windows");
				return HandleRequestResult.Handle();
			}

			var windowsPrincipal = windowsAuthenticated.Principal;

			var properties = ParseAuthenticationPropsFromState();
			if (properties == null)
			{
				Logger.LogWarning("Failed to unprotect Windows authentication properties.");
				return HandleRequestResult.Fail("The authentication state was missing or invalid.");
			}

			// The null-conditional yields null when the principal has no primary SID claim.
			var sid = windowsPrincipal.FindFirst("http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid")?.Value;

			// Relies on the Windows principal having at least one claim; the first claim's issuer
			// becomes the new identity's authentication type.
			var identity = new ClaimsIdentity(windowsPrincipal.Claims.First().Issuer);
			identity.AddClaims(windowsPrincipal.Claims);
			identity.AddClaim(new Claim(
				"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier",
				sid,
				"http://www.w3.org/2001/XMLSchema#string"));

			Logger.LogDebug("Successully authenticated user: {userName}", identity.Name);

			// Issued under this handler's scheme name; the base class then signs the principal in
			// with the configured SignInScheme.
			return HandleRequestResult.Success(
				new AuthenticationTicket(new ClaimsPrincipal(identity), properties, Scheme.Name));
		}

		private AuthenticationProperties ParseAuthenticationPropsFromState()
		{
			// A missing parameter gives null; repeated values are joined with commas; both cases
			// make Unprotect return null, which the caller rejects.
			var stateProp = Request.Query[StateQueryParameter];
			return Options.StateDataFormat.Unprotect(stateProp);
		}
	}
}
