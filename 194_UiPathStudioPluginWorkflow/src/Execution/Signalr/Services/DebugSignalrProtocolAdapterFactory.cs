/*
 * Picks the debugger protocol adapter that matches the executor's protocol version, builds it
 * through one of four injected factory delegates, and calls Setup on it before handing it out. The
 * version is matched on its string form, so only the exact texts "1.0.1", "2.0.0" and "2.1" select
 * an older adapter; every other version gets the latest one.
 */
using UiPath.Executor.Debugger.Client.SignalR.Services;
using Version = System.Version;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

public sealed class DebugSignalrProtocolAdapterFactory : IDebugSignalrProtocolAdapterFactory
{
    private readonly Func<DebugSignalrProtocolAdapterV1> _adapterV1Factory;
    private readonly Func<DebugSignalrProtocolAdapterV2> _adapterV2Factory;
    private readonly Func<DebugSignalrProtocolAdapterV21> _adapterV21Factory;
    private readonly Func<DebugSignalrProtocolAdapterLatest> _adapterFactory;

    public DebugSignalrProtocolAdapterFactory(
        Func<DebugSignalrProtocolAdapterV1> adapterV1Factory,
        Func<DebugSignalrProtocolAdapterV2> adapterV2Factory,
        Func<DebugSignalrProtocolAdapterV21> adapterV21Factory,
        Func<DebugSignalrProtocolAdapterLatest> adapterFactory)
    {
        _adapterV1Factory = adapterV1Factory;
        _adapterV2Factory = adapterV2Factory;
        _adapterV21Factory = adapterV21Factory;
        _adapterFactory = adapterFactory;
    }

    public IDebugSignalrProtocolAdapter Create(Version version)
    {
        // Version.ToString prints only the components the version was built with. For example, new
        // Version(2, 1) gives "2.1" and selects V21, while new Version(2, 1, 0) gives "2.1.0" and
        // falls through to the latest adapter.
        var protocol = Create(version.ToString());
        // Setup must run before the adapter handles any message; the V1 adapter creates its state
        // context here and its record handlers dereference that context.
        protocol.Setup();

        return protocol;
    }

    private IDebugSignalrProtocolAdapter Create(string version)
    {
        return version switch
        {
            "1.0.1" => _adapterV1Factory(),
            "2.0.0" => _adapterV2Factory(),
            "2.1" => _adapterV21Factory(),
            // Latest
            // > 2.1
            // < 1.0.1
            _ => _adapterFactory()
        };
    }
}
