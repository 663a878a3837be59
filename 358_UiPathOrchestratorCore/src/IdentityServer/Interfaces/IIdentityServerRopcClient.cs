/*
 * Exchanges a user name and password for a user token within one tenant.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.IdentityServer.Interfaces
{
    public interface IIdentityServerRopcClient
    {
        Task<string> GetUserToken(string userName, string password, string tenantGlobalId);
    }
}
