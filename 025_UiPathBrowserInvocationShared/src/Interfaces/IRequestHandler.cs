/*
 * A request handler that processes a listener context and reports a name.
 */
namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IRequestHandler
    {
        void Handle(IHttpListenerContext context);
        string Name();
    }
}
