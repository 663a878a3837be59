using System.Threading;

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
}
