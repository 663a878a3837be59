using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.Services;

/// <summary>
/// The role checks' view of the current operation: its account, tenant, user and cancellation,
/// and the identity server that answers group lookups.
/// </summary>
public class RbacContext : IRbacContext
{
    public const string IdentityServerApiClientName = "IdentityServerApi";

    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IdentityServerConfiguration _identityConfig;

    public RbacContext(IOperationContextAccessor operationContextAccessor, IOptions<IdentityServerConfiguration> identityConfig)
    {
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _identityConfig = identityConfig?.Value ?? throw new ArgumentNullException(nameof(identityConfig));
    }

    private OperationContext Context => _operationContextAccessor.OperationContext;

    public string IdentityServerBaseUrl => _identityConfig.Authority?.TrimEnd('/');

    public string IdentityServerClientName => IdentityServerApiClientName;

    public CancellationToken CancellationToken => _operationContextAccessor.CancellationToken;

    public Guid AccountId => Context.AccountKey ?? Guid.Empty;

    public Guid TenantId => Context.TenantKey ?? Guid.Empty;

    public Guid UserId => Context.UserContext?.UserId ?? Guid.Empty;

    /// <summary>
    /// Service-to-service callers and administrators pass without the role check.
    /// </summary>
    public Task<bool> ShouldBypassAuthorization(AuthorizationFilterContext context, RbacValidationRequest request)
    {
        var isS2S = context?.HttpContext?.User?.HasClaim(c => c.Type == TMHClaims.ClaimTmhS2S) == true;
        return Task.FromResult(isS2S || Context.UserContext?.IsAdmin == true);
    }
}
