/*
 * Defines an async check returning whether an HTTP listener request is authorized.
 */
using System.Threading.Tasks;
using UiPath.RobotJS.Shared.Interfaces;

namespace UiPath.RobotJS.UserHost.Interfaces
{
    public interface IRequestAuthorizer
    {
        Task<bool> AuthorizeRequest(IHttpListenerContext context);
    }
}
