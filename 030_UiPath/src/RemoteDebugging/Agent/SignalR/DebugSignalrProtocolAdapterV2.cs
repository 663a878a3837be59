/*
 * Protocol 2.0.0 adapter; it behaves exactly like the 2.1 adapter it inherits.
 */
namespace UiPath.RemoteDebugging.Agent.SignalR;

public class DebugSignalrProtocolAdapterV2 : DebugSignalrProtocolAdapterV21
{

}
