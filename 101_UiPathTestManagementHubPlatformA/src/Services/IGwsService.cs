/*
 * Service-level contract for reporting a tenant migration status, as a TenantMigrationResponse, to
 * a callback URL.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Platform.Abstractions.Services
{
    public interface IGwsService
    {
        Task UpdateTenantMigrationStatusOnGwsAsync(string callbackUrl, TenantMigrationResponse callbackPayload);
    }
}
