/*
 * Registers a remote OpenID Connect scheme named SystemOpenIdConnect, handled by
 * SystemOpenIdConnectHandler, and wires its events. On sign-in, the validated id token is
 * protected with the options' StringDataFormat and stored in the .uipath.sso cookie. On sign-out,
 * that cookie is unprotected to build an end-session URL, which goes back in the
 * X-UiPath-LogoutUrl header instead of a redirect. Authentication redirects get acr_values from
 * the Acr_tenant and Acr_host properties. Registration also starts a background request to the
 * authority's discovery document, which only logs failures.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using NLog;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;

namespace UiPath.Orchestrator.Security.Auth
{
    public static class SystemOpenIdConnectAuthenticationExtensions
    {
        private const string EmailScope = "email";
        private const string IdTokenHint = "id_token_hint";
        private const string PostLogoutRedirectUri = "post_logout_redirect_uri";
        /// <summary>
        /// Used when RedirectUri is empty or parses as neither an absolute nor a relative URI.
        /// </summary>
        private const string DefaultCallbackPath = "/signinsystemopenidconnect";

        public static IServiceCollection UseSystemOpenIdConnectAuthentication(this IServiceCollection services,
            OpenIdConnectSettings systemOpenIdConnectSettings, bool authCookieUsePathBase)
        {
            AuthenticationBuilder authenticationBuilder = services.AddAuthentication();

            // TryAddEnumerable registers the framework post-configure step only once. That step
            // fills in defaults such as the configuration manager and the StringDataFormat, which
            // the events below depend on.
            services.TryAddEnumerable(ServiceDescriptor
                .Singleton<IPostConfigureOptions<OpenIdConnectOptions>, OpenIdConnectPostConfigureOptions>());

            authenticationBuilder.AddRemoteScheme<OpenIdConnectOptions, SystemOpenIdConnectHandler>(
                "SystemOpenIdConnect",
                "SystemOpenIdConnect", options =>
                {
                    options.ResponseMode = systemOpenIdConnectSettings.ResponseMode;
                    options.ResponseType = systemOpenIdConnectSettings.ResponseType;
                    options.Scope.Add(EmailScope);
                    options.Authority = systemOpenIdConnectSettings.Authority;
                    options.ClientId = systemOpenIdConnectSettings.ClientId;
                    options.ClientSecret = systemOpenIdConnectSettings.ClientSecret;
                    options.SignedOutRedirectUri = systemOpenIdConnectSettings.PostLogoutRedirectUri;
                    options.RequireHttpsMetadata = systemOpenIdConnectSettings.RequireHttpsMetadata;
                    // A root path lets the nonce and correlation cookies reach the callback
                    // wherever CallbackPath points.
                    options.NonceCookie.Path = "/";
                    options.NonceCookie.Name = ".AspNetCore.OpenIdConnect.Nonce.";
                    options.CorrelationCookie.Path = "/";
                    options.Events.OnRedirectToIdentityProvider = HandleRedirectToIdentityProvider;
                    options.Events.OnRedirectToIdentityProviderForSignOut = OnRedirectToIdentityProviderForSignOut;
                    // The lambda captures authCookieUsePathBase so the token-validated handler
                    // knows how to scope the .uipath.sso cookie.
                    options.Events.OnTokenValidated = tokenValidatedContext =>
                        HandleTokenValidated(tokenValidatedContext, authCookieUsePathBase);
                    // An absolute RedirectUri contributes only its path, so an absolute URI ending
                    // in /signin gives /signin. A relative one is used as written, and anything
                    // else falls back to DefaultCallbackPath.
                    if (!string.IsNullOrEmpty(systemOpenIdConnectSettings.RedirectUri) &&
                        System.Uri.TryCreate(systemOpenIdConnectSettings.RedirectUri, UriKind.Absolute,
                            out var redirectUriAbsolute))
                    {
                        options.CallbackPath = PathString.FromUriComponent(redirectUriAbsolute);
                    }
                    else if (!string.IsNullOrEmpty(systemOpenIdConnectSettings.RedirectUri) &&
                             System.Uri.TryCreate(systemOpenIdConnectSettings.RedirectUri, UriKind.Relative,
                                 out var redirectUriRelative))
                    {
                        options.CallbackPath =
                            new PathString(redirectUriRelative.OriginalString);
                    }
                    else
                    {
                        options.CallbackPath =
                            new PathString(DefaultCallbackPath);
                    }
                });

            // Fire-and-forget: registration does not wait for this check, and its outcome is only
            // logged.
            _ = Task.Run(() => TestIdentityServerConnection(systemOpenIdConnectSettings.Authority));

            return services;
        }

        // Used as it is done in https://github.com/aspnet/Security/blob/release/2.1/src/Microsoft.AspNetCore.Authentication.OpenIdConnect/OpenIdConnectHandler.cs
        public static string GetIdTokenFromEncrytedCookie(RedirectContext notification)
        {
            // Returns null when the cookie is missing or empty. Otherwise the value is unprotected
            // with the same StringDataFormat that StoreIdTokenToEncryptedCookie used to protect
            // it.
            var encryptedIdToken = notification.Request.Cookies[".uipath.sso"];
            if (string.IsNullOrEmpty(encryptedIdToken))
            {
                return null;
            }

            string idToken = notification.Options.StringDataFormat.Unprotect(encryptedIdToken);

            return idToken;
        }

        // Used as it is done in https://github.com/aspnet/Security/blob/release/2.1/src/Microsoft.AspNetCore.Authentication.OpenIdConnect/OpenIdConnectHandler.cs
        /// <summary>
        /// This function will stored encrypted Id token, so it can be use on sign out.
        /// </summary>
        /// <param name="context">Function will encrypt the "id_token" found in the context.SecurityToken.RawData</param>
        public static Task StoreIdTokenToEncryptedCookie(TokenValidatedContext context, bool authCookieUsePathBase)
        {
            // RawData is the token as it was received, so the cookie holds the exact id token that
            // is later sent as id_token_hint.
            var token = context.SecurityToken.RawData;
            string encryptedToken = context.Options.StringDataFormat.Protect(token);
            // Secure is set only when the current request came over HTTPS.
            CookieOptions cookieOptions = new CookieOptions() { HttpOnly = true, Secure = context.Request.IsHttps };
            if (authCookieUsePathBase)
            {
                // When enabled, the cookie is limited to the base path that BasePathHelper
                // computes from the request.
                cookieOptions.Path = BasePathHelper.GetBasePath(context.Request);
            }

            context.Response.Cookies.Append(".uipath.sso", encryptedToken, cookieOptions);

            return Task.CompletedTask;
        }

        private static Task HandleTokenValidated(TokenValidatedContext tokenValidatedContext, bool authCookieUsePathBase)
        {
            // Fix for automatic logout issue (by removing the id_token) that occurs when user uses the Authorization code grant_type and not an implicit or hybrid grant_type
            // Solution taken from: https://stackoverflow.com/a/38668013
            if (tokenValidatedContext.Options.ResponseType.Contains("id_token"))
            {
                // Clearing Code makes the base handler skip redeeming an authorization code. This
                // applies to response types such as "id_token" or "code id_token", which contain
                // id_token.
                tokenValidatedContext.ProtocolMessage.Code = null;
            }

            // Used as it is done in https://github.com/aspnet/Security/blob/release/2.1/src/Microsoft.AspNetCore.Authentication.OpenIdConnect/OpenIdConnectHandler.cs
            return StoreIdTokenToEncryptedCookie(tokenValidatedContext, authCookieUsePathBase);
        }

        // UiPath-specific extension to OpenIdConnectHandler.HandleChallengeAsync - decorate the authentication request with Acr_tenant and Acr_host
        private static Task HandleRedirectToIdentityProvider(RedirectContext redirectContext)
        {
            // Only authentication requests are decorated; other request types pass through
            // unchanged.
            if (redirectContext.ProtocolMessage.RequestType == OpenIdConnectRequestType.Authentication)
            {
                if (redirectContext.Properties.Items.TryGetValue("Acr_tenant", out var tenancyName) &&
                    !string.IsNullOrWhiteSpace(tenancyName))
                {
                    // Example: Acr_tenant "Default" sets AcrValues to "tenant:Default", replacing
                    // whatever was there.
                    redirectContext.ProtocolMessage.AcrValues = $"tenant:{tenancyName}";
                }

                if (redirectContext.Properties.Items.TryGetValue("Acr_host", out var isHost) &&
                    bool.TryParse(isHost, out bool isHostValue) && isHostValue)
                {
                    // Added only when Acr_host parses as true, giving for example "tenant:Default
                    // hostlogin:True". With no tenant set, the value starts with a space.
                    redirectContext.ProtocolMessage.AcrValues += $" hostlogin:{isHostValue}";
                }
            }

            return Task.CompletedTask;
        }

        private static async Task OnRedirectToIdentityProviderForSignOut(RedirectContext redirectContext)
        {
            // Orchestrator JS can't handle redirects(302). End session endpoint must be got back to client.
            string endSessionEndpointUri = (await redirectContext.Options.ConfigurationManager
                    .GetConfigurationAsync(redirectContext.HttpContext.RequestAborted))
                .EndSessionEndpoint;
            // A blank end-session endpoint in the discovery document falls back to a path under
            // the authority.
            if (string.IsNullOrWhiteSpace(endSessionEndpointUri))
            {
                // Example: authority "X/" trims to "X", giving "X/connect/endsession".
                endSessionEndpointUri = $"{redirectContext.Options.Authority.TrimEnd('/')}/connect/endsession";
            }

            string idTokenHint = GetIdTokenFromEncrytedCookie(redirectContext);
            // Without a stored id token, the bare endpoint is returned with no hint and no
            // post-logout redirect.
            if (idTokenHint != null)
            {
                // The post-logout target is SignedOutRedirectUri, or the app's scheme, host and
                // path base when that setting is null.
                endSessionEndpointUri = AddParameters(endSessionEndpointUri, idTokenHint,
                    redirectContext.Options.SignedOutRedirectUri ??
                    GetCurrentUrl(redirectContext.Request));
            }

            redirectContext.Response.Headers["X-UiPath-LogoutUrl"] = endSessionEndpointUri;
            // HandleResponse stops the base handler's own sign-out redirect, so the client must
            // read the URL from the header and navigate itself.
            redirectContext.HandleResponse();
        }

        private static string AddParameters(string endSessionEndpoint, string idtoken,
            string redirectUri)
        {
            // Keeps any query the endpoint already has and appends both parameters. The
            // collection's ToString then URL-encodes the whole query, so "E?x=1" becomes
            // "E?x=1&id_token_hint=...&post_logout_redirect_uri=...".
            var logoutUriBuilder = new UriBuilder(endSessionEndpoint);
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(logoutUriBuilder.Query);
            nameValueCollection.Add(IdTokenHint, idtoken);
            nameValueCollection.Add(PostLogoutRedirectUri, redirectUri);
            logoutUriBuilder.Query = nameValueCollection.ToString();
            return logoutUriBuilder.ToString();
        }

        private static string GetCurrentUrl(HttpRequest httpRequest)
        {
            return $"{httpRequest.Scheme}" +
                   $"{System.Uri.SchemeDelimiter}" +
                   $"{httpRequest.Host}" +
                   $"{httpRequest.PathBase}";
        }

        private static async Task TestIdentityServerConnection(string authority)
        {
            var _logger = LogManager.GetLogger("Orchestrator.OpenIdConnect");
            // All trailing slashes are trimmed, so exactly one slash separates the authority from
            // the discovery path.
            string metadataAddress = authority.TrimEnd('/');
            metadataAddress += "/.well-known/openid-configuration";
            try
            {
                using var httpClient = new HttpClient();
                var uri = new System.Uri(metadataAddress);
                var response = await httpClient.GetAsync(uri);
                var content = await response.Content.ReadAsStringAsync();
                // A non-success status is logged at Fatal with its code, headers and body, which
                // is why the body is read first. A success logs nothing.
                if (!response.IsSuccessStatusCode)
                {
                    _logger.Fatal(
                        "UiPath IdentityServer could not be contacted at {metadataAddress}. Response code: {code}. Response headers [{headers}]. Response body [{body}].",
                        metadataAddress, response.StatusCode, response.Headers.ToString(), content
                    );
                }
            }
            catch (Exception ex)
            {
                // Invalid URIs, network errors and timeouts end up here and are only logged, never
                // rethrown.
                _logger.Fatal(ex, "UiPath IdentityServer could not be contacted at {metadataAddress}",
                    metadataAddress
                );
            }
        }
    }
}
