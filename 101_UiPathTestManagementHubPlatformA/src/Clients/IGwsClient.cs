/*
 * Declares the contract for posting a tenant migration response payload to a callback URL that the
 * caller supplies.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Clients
{
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

    public interface IGwsClient
    {
        Task ExecuteCallbackAsync(string callbackUrl, TenantMigrationResponse callbackPayload);
    }
}
