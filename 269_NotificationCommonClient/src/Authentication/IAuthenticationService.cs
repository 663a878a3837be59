/*
 * Contract for something that gets an access token asynchronously.
 */
using System.Threading.Tasks;

namespace Notification.Common.Client.Authentication
{
    public interface IAuthenticationService
    {
        Task<string> GetAccessTokenAsync();
    }
}
