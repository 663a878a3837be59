/*
 * Contract with one call that sends handshake arguments and awaits a bool.
 */
using System.Threading.Tasks;
using UiPath.CoreIpc;

namespace UiPath.ProjectPackager.IpcContracts;

public interface IHandshakeIpc
{
    Task<bool> Handshake(Message<HandshakeArgs> message);
}
