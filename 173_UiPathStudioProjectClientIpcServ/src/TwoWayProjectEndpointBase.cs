using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Base of an endpoint of the project process that also calls back into the shell: the shell's
    /// endpoint comes with the handshake (or is handed to Connect), and derived classes call it
    /// through _proxy.
    /// </summary>
    public abstract class TwoWayProjectEndpointBase<TShellEndpoint> : IIpcHandshake where TShellEndpoint : class
    {
        protected TShellEndpoint _proxy;

        public void Connect(TShellEndpoint shellEndpoint)
        {
            _proxy = shellEndpoint;
        }

        public Task<bool> Handshake(Message<HandshakeArgs> message)
        {
            Connect(message.GetCallback<TShellEndpoint>());
            return Task.FromResult(true);
        }

        public Task OnConnectionEstablished()
        {
            return Task.CompletedTask;
        }
    }
}
