using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Base of an endpoint of the project process that only answers the shell: it accepts the
    /// handshake and keeps no callback.
    /// </summary>
    public abstract class OneWayProjectEndpointBase : IIpcHandshake
    {
        public Task<bool> Handshake(Message<HandshakeArgs> message)
        {
            return Task.FromResult(true);
        }

        public Task OnConnectionEstablished()
        {
            return Task.CompletedTask;
        }
    }
}
