/*
 * Resolves a connection token to its tenant id, or null if unknown.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;

public interface ITokenCheckService
{
    Task<Guid?> GetTenantForTokenAsync(string token);
}
