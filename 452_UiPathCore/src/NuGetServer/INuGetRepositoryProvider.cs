/*
 * Supplies NuGet server repositories, the activities repository and per-tenant repositories by
 * name or id, plus API-key authentication per tenant name.
 */
using NuGet.Server.Core.Infrastructure;

namespace UiPath.Core.NuGetServer
{
    public interface INuGetRepositoryProvider
    {
        IServerPackageRepository ActivitiesRepository { get; }

        IServerPackageRepository GetByTenantName(string tenantName);

        IServerPackageRepository GetByTenantId(int tenantId);

        ApiKeyPackageAuthenticationService GetAuthenticationService(string tenantName);
    }
}
