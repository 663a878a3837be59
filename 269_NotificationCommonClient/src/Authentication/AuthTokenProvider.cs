/*
 * Keeps one access token in memory: it returns the stored token when it is non-empty, and
 * otherwise runs the caller's delegate to get and store a new one.
 */
using System.Threading.Tasks;

namespace Notification.Common.Client.Authentication
{
    public class AuthTokenProvider : IAuthTokenProvider
    {
        private string _token;

        public async Task<string> GetAccessTokenAsync(
            System.Func<Task<string>> getAccessToken)
        {
            if (!string.IsNullOrEmpty(_token))
            {
                return await Task.FromResult(_token);
            }

            return await GetRefreshedAccessTokenAsync(getAccessToken);
        }

        public async Task<string> GetRefreshedAccessTokenAsync(System.Func<Task<string>> getAccessToken)
        {
            // A null or empty result is stored as is, so the next GetAccessTokenAsync call fetches
            // again.
            _token = await getAccessToken();

            return _token;
        }
    }
}
