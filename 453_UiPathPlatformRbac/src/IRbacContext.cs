using System.Threading;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Platform.Rbac.DTOs;

namespace UiPath.Platform.Rbac;

/// <summary>
/// Per-request values for the caller's identity and the identity server connection.
/// </summary>
public interface IRbacContext
{
    string IdentityServerBaseUrl { get; }
    string IdentityServerClientName { get; }
    CancellationToken CancellationToken { get; }
    Guid AccountId { get; }
    Guid TenantId { get; }
    Guid UserId { get; }

    /// <summary>
    /// True when the request is let through without the role or permission check.
    /// </summary>
    Task<bool> ShouldBypassAuthorization(AuthorizationFilterContext context, RbacValidationRequest request);
}
