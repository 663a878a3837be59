/*
 * Protocol 2.1 adapter: the same as the latest, but with command splitting turned off.
 */
namespace UiPath.RemoteDebugging.Agent.SignalR;

public class DebugSignalrProtocolAdapterV21 : DebugSignalrProtocolAdapterLatest
{
    public override bool UseCommandSplitting => false;
}
