/*
 * Contract for the first call a client makes on a new pipe connection.
 */
using System.Threading.Tasks;
using UiPath.CoreIpc;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public interface IIpcHandshake
    {
        Task<bool> Handshake(Message<HandshakeArgs> message);
    }
}
