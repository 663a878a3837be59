using System.Threading.Tasks;
using UiPath.CoreIpc;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// An endpoint that one process offers another: the client introduces itself first, then says
    /// when its side of the connection is ready.
    /// </summary>
    public interface IIpcHandshake
    {
        Task<bool> Handshake(Message<HandshakeArgs> message);

        Task OnConnectionEstablished();
    }
}
