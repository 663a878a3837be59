// Stand-in for the IPC library's client proxy base: the proxy a client is built as, and its
// connection, whose Closed event tells that the server closed it.
using System;
using System.Reflection;

namespace UiPath.CoreIpc
{
    public abstract class IpcProxy : DispatchProxy, IDisposable
    {
        public IpcConnection Connection { get; } = new IpcConnection();

        protected void OnPipeClosed() => Connection.OnClosed(this);

        /// <summary>The proxy is done with: its connection's close is no longer told.</summary>
        public abstract void Dispose();
    }

    public class IpcConnection
    {
        public event EventHandler Closed;

        internal void OnClosed(object sender) => Closed?.Invoke(sender, EventArgs.Empty);
    }
}
