/*
 * Contract for a token cache that returns a stored token or fetches one through a caller-supplied
 * delegate.
 */
using System.Threading.Tasks;

namespace Notification.Common.Client.Authentication
{
    public interface IAuthTokenProvider
    {
        Task<string> GetAccessTokenAsync(System.Func<Task<string>> getAccessToken);
        Task<string> GetRefreshedAccessTokenAsync(System.Func<Task<string>> getAccessToken);
    }
}
