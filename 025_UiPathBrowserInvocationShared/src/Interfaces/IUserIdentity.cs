/*
 * Derives a username string from the listener context of a request.
 */
namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IUserIdentity
    {
        string Username(IHttpListenerContext context);
    }
}
