/*
 * Resolves a service URL and an access token for a given scope string, and can optionally request
 * a refresh token.
 */
using System.Threading.Tasks;

namespace UiPath.DU.Integration.Orchestrator
{
    public interface IAccessProvider
    {
        Task<string> GetServiceUrlAsync(string scope);
        Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false);
    }
}
