/*
 * Builds the protocol adapter that matches a given version.
 */
namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface IDebugSignalrProtocolAdapterFactory
{
    IDebugSignalrProtocolAdapter Create(Version version);
}
