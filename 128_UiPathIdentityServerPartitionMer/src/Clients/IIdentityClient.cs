/*
 * Declares the HTTP client contract for fetching an OMS service-to-service access token and
 * creating a tenant with it.
 */
using UiPath.IdentityServer.PartitionMerge.Entities;

namespace UiPath.IdentityServer.PartitionMerge.Clients;

public interface IIdentityClient : IDisposable
{
    Task<string> GetOmsS2SAccessTokenAsync(string envUrl, string omsS2sClientSecret);

    Task<Tenant> CreateTenantAsync(
        string organizationId,
        Guid tenantId,
        string tenantName,
        string envUrl,
        string accessToken);
}
