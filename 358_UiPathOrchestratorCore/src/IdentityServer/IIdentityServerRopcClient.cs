/*
 * Declares an asynchronous exchange of user name, password and tenant global id for a token
 * string.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.IdentityServer;

public interface IIdentityServerRopcClient
{
    Task<string> GetUserToken(string userName, string password, string tenantGlobalId);
}
