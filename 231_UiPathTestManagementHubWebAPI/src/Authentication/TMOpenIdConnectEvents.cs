/*
 * Hooks the ASP.NET Core OpenID Connect flow to the application's user, session, licensing and
 * telemetry services. After the sign-in tokens arrive and are validated, the principal is
 * provisioned into a user session. The tokens are stored against that session, the admin role is
 * inferred, an expiration claim is added and a login event is sent. Unauthenticated API calls get
 * a 401 instead of a redirect to the identity provider. Sign-out ends and deletes the stored
 * session before redirecting to the provider's end-session endpoint. Exceptions in the two
 * post-token hooks are logged and turned into a redirect to the frontend unauthorized page by
 * HandleAuthenticationFailure.
 */
using System;
using System.Collections.Specialized;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authentication;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class TMOpenIdConnectEvents: OpenIdConnectEvents
    {
        private readonly IOptions<OpenIdConnectOptions> _openIdOptions;
        private readonly IOptions<IdentityServerConfiguration> _identityServerConfig;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IUserAuthService _userAuthService;
        private readonly IApplicationRoutingService _applicationRoutingService;
        private readonly ILogger<TMOpenIdConnectEvents> _logger;
        private readonly IUserSessionService _userSessionService;
        private readonly ILicensingService _licensingService;
        private readonly PlatformConfiguration _platformConfiguration;
        private readonly ITmhBusinessTelemetry _tmhBusinessTelemetry;
        /// <summary>
        /// Query parameter names for the end-session URL built by AddParameters.
        /// </summary>
        private const string IdTokenHint = "id_token_hint";
        private const string PostLogoutRedirectUri = "post_logout_redirect_uri";
        /// <summary>
        /// "sid" is used three ways: as the claim type read from the principal, as the query key on
        /// the unauthorized redirect, and on the end-session URL.
        /// </summary>
        private const string SessionId = "sid";
        /// <summary>
        /// Prefix for acr_values; with AccountKey "abc" the value sent becomes "tenant:abc".
        /// </summary>
        private const string AcrValuesTenant = "tenant";

        public TMOpenIdConnectEvents(
            IOptions<OpenIdConnectOptions> openIdOptions,
            IOptions<IdentityServerConfiguration> identityServerConfig,
            IOperationContextAccessor operationContextAccessor,
            IUserAuthService userAuthService,
            IApplicationRoutingService applicationRoutingService,
            ILogger<TMOpenIdConnectEvents> logger,
            IUserSessionService userSessionService,
            ILicensingService licensingService,
            IOptions<PlatformConfiguration> platformConfiguration,
            ITmhBusinessTelemetry tmhBusinessTelemetry)
        {
            _openIdOptions = openIdOptions;
            _identityServerConfig = identityServerConfig;
            _operationContextAccessor = operationContextAccessor;
            _userAuthService = userAuthService;
            _applicationRoutingService = applicationRoutingService;
            _logger = logger;
            _userSessionService = userSessionService;
            _licensingService = licensingService ?? throw new ArgumentNullException(nameof(licensingService));
            // The platform options are read once here, so later calls use the value captured at
            // construction.
            _platformConfiguration = platformConfiguration.Value ?? throw new ArgumentNullException(nameof(platformConfiguration));
            _tmhBusinessTelemetry = tmhBusinessTelemetry ?? throw new ArgumentNullException(nameof(tmhBusinessTelemetry));
        }

        public override Task AuthenticationFailed(AuthenticationFailedContext context)
        {
            // The raw id token and optional sid are appended to the unauthorized path. For
            // example, path "/unauthorized", token "t" and sid "s" give
            // "/unauthorized?idtoken=t&sid=s", which is then made an absolute frontend URL.
            var redirectUri = _identityServerConfig.Value.UnauthorizedPath + "?idtoken=" + context.ProtocolMessage.IdToken;
            if (!string.IsNullOrWhiteSpace(context.ProtocolMessage.Sid))
            {
                redirectUri += $"&{SessionId}={context.ProtocolMessage.Sid}";
            }

            var rootRedirect = _applicationRoutingService.GetFrontendAbsoluteUrl(redirectUri);

            context.Response.Redirect(rootRedirect);
            // Marks the response as handled, so the handler stops after this redirect instead of
            // producing its own failure result.
            context.HandleResponse();

            return Task.CompletedTask;
        }

        public override async Task TokenValidated(TokenValidatedContext context)
        {
            try
            {
                // The sid claim may be absent; the session is then created with a null SessionId.
                var sid = context.Principal?.FindFirstValue(SessionId);

                await _userAuthService.AuthenticateUserPrincipalAsync(context.Principal, new CreateUserSession
                {
                    CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                    IdToken = context.ProtocolMessage.IdToken,
                    SessionId = sid
                }, context.ProtocolMessage.SessionState);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Authentication provisioning failed after token validation");
                // The exception is not rethrown; the request ends in the failure redirect instead.
                HandleAuthenticationFailure(e, context);
            }
        }

        public override async Task TokenResponseReceived(TokenResponseReceivedContext context)
        {
            try
            {
                // Attaches the principal's user to the operation context for the duration of this
                // block, which is where UserSessionId below is read from.
                using (_operationContextAccessor.SetScoped(c => c.WithUser(context.Principal)))
                {
                    var sessionId = _operationContextAccessor.OperationContext?.UserContext?.UserSessionId;
                    // Tokens are stored only when the principal resolves to a real session id; a
                    // null or empty Guid skips storage, but the steps after it still run.
                    if (sessionId.HasValue && sessionId.Value != Guid.Empty)
                    {
                        await _userSessionService.StoreTokens(new UpdateSessionTokens
                        {
                            CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                            Id = sessionId.Value,
                            AccessToken = context.TokenEndpointResponse.AccessToken,
                            RefreshToken = context.TokenEndpointResponse.RefreshToken
                        });
                    }

                    await _userAuthService.InferAdminRoleAndUpdateUserAsync(context.Principal);

                    // Only the identity whose AuthenticationType is exactly "tmh" receives the
                    // expiration claim; other identities are left unchanged.
                    var claimsIdentity = context.Principal?.Identities?.FirstOrDefault(x => x.AuthenticationType.Equals("tmh", StringComparison.InvariantCulture));

                    // Workaround for JWT Bearer not setting expiration time on ClaimsIdentity
                    // Ref: https://github.com/aspnet/Security/issues/1166
                    if (claimsIdentity != null)
                    {
                        // Assumes the configured validator is a UiPathJwtTokenHandler. Any other
                        // type throws InvalidCastException, which the catch below turns into a
                        // failed sign-in.
                        var tokenHandler = (UiPathJwtTokenHandler)context.Options.SecurityTokenValidator;
                        var jwt = tokenHandler.ReadJwtToken(context.TokenEndpointResponse.AccessToken);
                        // The expiry comes from the access token, not the id token. If it has no
                        // "exp" claim, the Claim constructor below throws on the null value and
                        // sign-in fails.
                        var expClaim = jwt.Claims.FirstOrDefault(x => x.Type == "exp")?.Value;

                        claimsIdentity.AddClaim(new(ClaimTypes.Expiration, expClaim));
                    }

                    // Reached only if every earlier step succeeded, so a failed sign-in sends no
                    // login event.
                    SendLoginEvent();
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Authentication provisioning failed after auth code is redeemed for tokens.");
                HandleAuthenticationFailure(e, context);
            }
        }

        public override Task RedirectToIdentityProvider(RedirectContext context)
        {
            // The callback is always rewritten to the backend's absolute URL for the configured
            // callback path.
            context.ProtocolMessage.RedirectUri = _applicationRoutingService.GetBackendAbsoluteUrl(_identityServerConfig.Value.CallbackPath);
            // API paths, except the authenticate endpoint, must not be redirected to the identity
            // provider. StartsWithSegments matches whole segments and ignores case.
            if (context.Request.Path.StartsWithSegments("/api") && !context.Request.Path.StartsWithSegments("/api/userauth/authenticate"))
            {
                // A status already set by earlier code is kept; only a plain 200 is changed to
                // 401, with the state protected into the message.
                if (context.Response.StatusCode == StatusCodes.Status200OK)
                {
                    context.ProtocolMessage.State = _openIdOptions.Value.StateDataFormat.Protect(context.Properties);
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                }

                // Suppresses the redirect to the identity provider for these API requests.
                context.HandleResponse();
            }
            else if(_platformConfiguration.IsPlatformIntegrationEnabled())
            {
                // Only for non-API requests when platform integration is enabled; the tenant hint
                // is taken from the current AccountKey.
                context.ProtocolMessage.AcrValues = $"{AcrValuesTenant}:{_operationContextAccessor.OperationContext.AccountKey}";
            }

            return Task.CompletedTask;
        }

        public override async Task RedirectToIdentityProviderForSignOut(RedirectContext context)
        {
            // Loads the provider metadata, cancelling if the client aborts, to get the end-session
            // endpoint.
            var config = await context.Options.ConfigurationManager!.GetConfigurationAsync(context.HttpContext.RequestAborted);
            var endSessionEndpoint = config.EndSessionEndpoint;

            // Without a session id nothing is handled here, and the base handler continues with
            // its own sign-out redirect.
            var sessionId = _operationContextAccessor.OperationContext.UserContext?.UserSessionId;
            if (sessionId != null && sessionId != Guid.Empty)
            {
                var session = await _userSessionService.GetById(sessionId.Value);

                // If the session record is missing, the user is still redirected to the bare
                // end-session endpoint, with no hint or return URL.
                if (session != null)
                {
                    var idtokenHint = session.IdToken;
                    // The stored sid is forwarded only when platform licensing is enabled;
                    // otherwise AddParameters omits it.
                    var sid = _platformConfiguration.IsPlatformLicensingEnabled() ? session.SessionId : null;

                    // end user session here
                    await _licensingService.EndUserSessionAsync(sessionId.Value);
                    // Deleting the session comes after reading IdToken and SessionId from it and
                    // after ending the licensing session keyed by the same id.
                    await _userSessionService.DeleteById(sessionId.Value);

                    var redirectUri = _applicationRoutingService.GetBackendAbsoluteUrl(_identityServerConfig.Value.SignedOutCallbackPath);
                    endSessionEndpoint = AddParameters(endSessionEndpoint, idtokenHint, redirectUri, sid);
                }

                context.Response.Redirect(endSessionEndpoint);
                context.HandleResponse();
            }
        }

        public override Task SignedOutCallbackRedirect(RemoteSignOutContext context)
        {
            // Turns the configured signed-out redirect into an absolute backend URL and stops
            // further handling.
            context.Response.Redirect(_applicationRoutingService.GetBackendAbsoluteUrl(context.Options.SignedOutRedirectUri));
            context.HandleResponse();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shared failure path for the two post-token hooks.
        /// </summary>
        private void HandleAuthenticationFailure(Exception e, RemoteAuthenticationContext<OpenIdConnectOptions> context)
        {
            context.Fail(e);
            // HandleResponse runs after Fail and replaces its result, so the browser receives the
            // redirect below rather than a failure error.
            context.HandleResponse();
            context.Response.Redirect(_applicationRoutingService.GetFrontendAbsoluteUrl(_identityServerConfig.Value.UnauthorizedPath));
        }

        private static string AddParameters(string? endSessionEndpoint, string idtoken, string? redirectUri, string? sessionId)
        {
            UriBuilder uriBuilder = new UriBuilder(endSessionEndpoint);
            // Any query already on the endpoint is kept, and the new pairs are appended after it.
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(uriBuilder.Query);

            // Add appends, so a key already present gets a comma-joined second value.
            nameValueCollection.Add(IdTokenHint, idtoken);
            nameValueCollection.Add(PostLogoutRedirectUri, redirectUri);

            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                nameValueCollection.Add(SessionId, sessionId);
            }

            // The collection's ToString URL-encodes the values. For example, hint "t", redirect
            // "/cb" and sid "s" give "id_token_hint=t&post_logout_redirect_uri=%2fcb&sid=s".
            uriBuilder.Query = nameValueCollection.ToString();

            return uriBuilder.ToString();
        }

        private void SendLoginEvent() 
        {
            // Fixed event name for every successful sign-in.
            var businessEvent = new BusinessEvent("Authenticate.LogIn");
            _tmhBusinessTelemetry.TrackBusinessEvent(businessEvent);
        }
    }
}
