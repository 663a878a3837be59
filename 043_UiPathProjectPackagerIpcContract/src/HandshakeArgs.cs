/*
 * An empty handshake argument type with no members to carry.
 */
namespace UiPath.ProjectPackager.IpcContracts;

public class HandshakeArgs
{

}
