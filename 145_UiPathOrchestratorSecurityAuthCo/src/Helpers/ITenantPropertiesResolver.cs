/*
 * Declares a contract for resolving a tenant key, optionally from an access token.
 */
#nullable enable

namespace UiPath.Orchestrator.Security.Auth.Common.Helpers;

public interface ITenantPropertiesResolver
{
    /// <summary>
    /// Both token and result may be null; one implementation returns empty for host tenants.
    /// </summary>
    string? GetTenantKey(string? accessToken);
}
