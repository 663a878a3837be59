/*
 * Authenticates a request by a token carried in the URL route rather than in a header. It reads
 * the route value, asks the injected token-check service which tenant owns the token, and on a
 * match builds a ticket whose single claim is that tenant id. The lookup runs with tenant
 * filtering disabled because no tenant is known until the token has been resolved.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Authentication;

public class ConnectorApiTokenAuthenticationHandler<TTokenCheckService>(
    IOptionsMonitor<ConnectorApiTokenAuthenticationSchemeOptions> options,
    ILoggerFactory logger,
    UrlEncoder encoder,
    ISystemClock clock,
    IOperationContextAccessor operationContextAccessor,
    TTokenCheckService tokenCheckService)
    : AuthenticationHandler<ConnectorApiTokenAuthenticationSchemeOptions>(options, logger, encoder, clock)
    where TTokenCheckService: ITokenCheckService
{
    private readonly IOperationContextAccessor _operationContextAccessor = operationContextAccessor;
    private readonly TTokenCheckService _tokenCheckService = tokenCheckService;

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // A route without a token segment fails authentication before any lookup is made.
        var routeValue = Context.GetRouteValue(ConnectorConstants.TOKEN);
        if (routeValue is null)
        {
            return AuthenticateResult.Fail("No token in url.");
        }

        var token = routeValue.ToString()!;

        Guid? tenant;

        // Disposing the scope right after the await limits the unfiltered context to this one
        // lookup.
        using (_operationContextAccessor
                   .SetScoped(oc => oc.WithTenantFilteringDisabled()))
        {
            tenant = await _tokenCheckService.GetTenantForTokenAsync(token);
        }

        if (tenant is null)
        {
            return AuthenticateResult.Fail("Invalid token.");
        }

        // The tenant Guid is stored as a string under the "tm.tid" claim type.
        var claims = new[] { new Claim("tm.tid", tenant.ToString()!) };
        var claimsIdentity = new ClaimsIdentity(claims, nameof(ConnectorApiTokenAuthenticationHandler<TTokenCheckService>));
        var ticket = new AuthenticationTicket(new(claimsIdentity), Scheme.Name);

        return AuthenticateResult.Success(ticket);
    }
}
