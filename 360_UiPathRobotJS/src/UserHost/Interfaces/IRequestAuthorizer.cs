using System.Threading.Tasks;
using UiPath.RobotJS.Shared.Interfaces;

namespace UiPath.RobotJS.UserHost.Interfaces
{
    /// <summary>
    /// Authorizes requests using a request context.
    /// </summary>
    public interface IRequestAuthorizer
    {
        /// <summary>
        /// Returns true if the request should be authorized.
        /// </summary>
        Task<bool> AuthorizeRequest(IHttpListenerContext context);
    }
}
