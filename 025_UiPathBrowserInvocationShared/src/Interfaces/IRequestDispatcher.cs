/*
 * Registers request handlers, then takes listener contexts to dispatch among them.
 */
namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IRequestDispatcher
    {
        void AddRequestHandler(IRequestHandler httpRequestHandler);
        void DispatchRequest(IHttpListenerContext listenerContext);
    }
}
