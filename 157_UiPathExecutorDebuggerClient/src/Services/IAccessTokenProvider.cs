/*
 * Contract for getting an access token, where shouldRefresh asks for a newly fetched token.
 */
using System.Threading.Tasks;

namespace UiPath.Executor.Debugger.Client.Services
{
    public interface IAccessTokenProvider
    {
        Task<string> GetTokenAsync(bool shouldRefresh, System.Threading.CancellationToken cancellationToken = default);
    }
}
