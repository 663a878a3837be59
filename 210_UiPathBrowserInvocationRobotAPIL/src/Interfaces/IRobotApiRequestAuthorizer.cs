/*
 * Contract for deciding whether an incoming listener request is authorized.
 */
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces
{
    public interface IRobotApiRequestAuthorizer
    {
        bool AuthorizeRequest(IHttpListenerContext context);
    }
}
