/*
 * Listener-independent view of one request: its request, response and authenticated user.
 */
namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IHttpListenerContext
    {
        IHttpListenerRequest Request { get; set; }

        IHttpListenerResponse Response { get; set; }

        System.Security.Principal.IPrincipal User { get; set; }
    }
}
