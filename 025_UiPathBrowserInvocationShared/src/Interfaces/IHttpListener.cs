/*
 * Lifecycle contract for the local server: register handlers, Start, Stop, and Dispose to release
 * it.
 */
using System;

namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IHttpListener : IDisposable
    {
        void AddRequestHandler(IRequestHandler requestHandler);

        void Listen();

        void Start();

        void Stop();
    }
}
