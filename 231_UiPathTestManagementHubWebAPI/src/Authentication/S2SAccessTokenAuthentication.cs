/*
 * Registers the "JWT_S2S" bearer scheme for service-to-service tokens, together with the events
 * that enrich a validated principal. After S2SSecurityTokenHandler validates a token,
 * S2SJwtBearerEvents decides between host context and tenant context, authenticating the tenant
 * from the token's partition key when needed. It then adds the tm.tid, tm.bypscpval and tm_s2s
 * claims, and any exception during this step fails authentication for the scheme. Challenges go
 * through JwtBearerEventsBase, so at most one bearer challenge per request writes a response.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using System.Security.Claims;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authentication;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using System;
using System.Linq;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public static class S2SAccessTokenAuthentication
    {
        #region Public Methods
        /// <summary>
        /// Registers the service-to-service authentication schema to
        /// the <see cref="AuthenticationBuilder"/>.
        /// </summary>
        public static AuthenticationBuilder AddS2SAccessToken(this AuthenticationBuilder builder, IConfiguration configuration, IWebHostEnvironment enviroment)
        {
            var basicConfiguration = configuration.GetConfig<BasicConfiguration>();
            var identityServerConfig = configuration.GetConfig<IdentityServerConfiguration>();

            // Unlike the user scheme, this one does not save the token and does not accept the
            // deprecated audience.
            builder.AddJwtBearer("JWT_S2S", options =>
            {
                options.Authority = identityServerConfig.Authority;
                options.RequireHttpsMetadata = !enviroment.IsLocal();
                options.SaveToken = false;

                // Clearing the list before adding leaves S2SSecurityTokenHandler as the only
                // validator, and UseSecurityTokenValidators makes the handler use this list rather
                // than its default token handlers.
                options.SecurityTokenValidators.Clear();
                options.UseSecurityTokenValidators = true;
                options.SecurityTokenValidators.Add(new S2SSecurityTokenHandler());

                options.TokenValidationParameters = new()
                {
                    ValidateIssuerSigningKey = true,
                    ValidateIssuer = true,
                    ValidateAudience = true,
                    ValidAudiences = [
                        "TestManager",
                        "TestManager".ToLower()
                    ],
                    AuthenticationType = "JWT_S2S"
                };

                options.EventsType = typeof(S2SJwtBearerEvents);

                options.Challenge = $@"Bearer realm=""{options.Authority}""";

                options.BackchannelHttpHandler = new TmHttpClientHandler(basicConfiguration);
            });

            // The type must be registered because EventsType is resolved from the request
            // services.
            builder.Services.AddScoped<S2SJwtBearerEvents>();

            return builder;
        }
        #endregion
    }

    public class S2SJwtBearerEvents : JwtBearerEventsBase
    {
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly ITenantService _tenantService;
        private readonly ILogger<S2SJwtBearerEvents> _logger;

        public S2SJwtBearerEvents(
            IOperationContextAccessor operationContextAccessor,
            ITenantService tenantService,
            ILogger<S2SJwtBearerEvents> logger
            )
        {
            _operationContextAccessor = operationContextAccessor;
            _tenantService = tenantService;
            _logger = logger;
        }

        public override async Task TokenValidated(Microsoft.AspNetCore.Authentication.JwtBearer.TokenValidatedContext context)
        {
            // The scope set here lasts only until the using block disposes it, which covers the
            // tenant lookup and the claim additions.
            using (_operationContextAccessor.SetScoped(c => c.WithTenantFilteringDisabled()))
            {
                try
                {
                    var clientId = context.Principal.FindFirstValue("client_id");
                    var issuer = context.Principal.FindFirstValue("iss");
                    var partitionKey = context.Principal.FindFirstValue("prt_id");
                    // This is true only if some scope claim equals the full-access scope; other
                    // scope claims do not count.
                    var hasTenantFullAccess = context.Principal.FindFirst(c => c.Type == "scope" && c.Value == OAuthScopes.TenantAuthorizationFullAccessScope) != null;

                    _logger.LogDebug($"Authenticating client with id: {clientId} from {issuer}. PartitionKey: {partitionKey}, HasTenantFullAccess: {hasTenantFullAccess}");

                    var identity = (ClaimsIdentity)context.Principal.Identity;

                    // A full-access token without a valid tenant header runs in host context and
                    // gets no tm.tid claim. A full-access token with a tenant header, or any token
                    // without full access, goes through tenant authentication.
                    bool isHostContext = hasTenantFullAccess && !HasTenantInHeader(context.HttpContext);

                    _logger.LogDebug($"Authenticated client with id: {clientId} from {issuer}. PartitionKey: {partitionKey}, IsHostContext: {isHostContext}, HasTenantFullAccess: {hasTenantFullAccess}");

                    if (!isHostContext)
                    {
                        // The partition key is null when the token has no prt_id claim. It is
                        // passed on as is, and any exception from the lookup reaches the catch
                        // below.
                        var tenantKey = await _tenantService.AuthenticateTenantAsync(partitionKey, hasTenantFullAccess, true);
                        identity.AddClaim(new("tm.tid", tenantKey.ToString()));
                        _logger.LogDebug($"Authenticated client with id: {clientId} from {issuer}. PartitionKey: {partitionKey}, TenantKey: {tenantKey}, HasTenantFullAccess: {hasTenantFullAccess}");
                    }

                    identity.AddClaim(new("tm.bypscpval", WellKnownClientIds.BypassScopeValidationFor(clientId) ? "true" : "false"));
                    identity.AddClaim(new("tm_s2s", "true"));
                }
                catch (Exception exc)
                {
                    _logger.LogError(exc, "JWT_S2S authentication failed.");
                    // Fail marks this scheme's result as failed with the exception, so the claims
                    // added so far are not used.
                    context.Fail(exc);
                }
            }
        }

        /// <summary>
        /// The header counts only if it is present, its first value parses as a GUID and that GUID
        /// is not the default. A non-GUID value or an empty header is treated as no tenant, which
        /// makes a full-access call run in host context.
        /// </summary>
        private bool HasTenantInHeader(HttpContext httpContext)
        {

            var result = httpContext.Request.Headers.TryGetValue("X-UiPath-Internal-TenantId", out var value) && Guid.TryParse(value.FirstOrDefault(), out var tenantid) && tenantid != default;

            return result;
        }
    }
}
