/*
 * Picks the SignalR protocol adapter for a negotiated protocol version. Each adapter comes from an
 * injected delegate. The public Create turns the version into text, invokes the matching delegate
 * and calls Setup on the result before returning it. Any version not listed gets the latest
 * adapter.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class DebugSignalrProtocolAdapterFactory : IDebugSignalrProtocolAdapterFactory
{
    private readonly Func<DebugSignalrProtocolAdapterV1> _adapterV1Factory;
    private readonly Func<DebugSignalrProtocolAdapterV2> _adapterV2Factory;
    private readonly Func<DebugSignalrProtocolAdapterV21> _adapterV21Factory;
    private readonly Func<DebugSignalrProtocolAdapterLatest> _adapterFactory;

    public DebugSignalrProtocolAdapterFactory(
        Func<DebugSignalrProtocolAdapterV1> adapterV1Factory,
        Func<DebugSignalrProtocolAdapterV2> adapterV2Factory,
        Func<DebugSignalrProtocolAdapterV21> adapterV21Factory,
        Func<DebugSignalrProtocolAdapterLatest> adapterFactory
    )
    {
        _adapterV1Factory = adapterV1Factory;
        _adapterV2Factory = adapterV2Factory;
        _adapterV21Factory = adapterV21Factory;
        _adapterFactory = adapterFactory;
    }

    public IDebugSignalrProtocolAdapter Create(Version version)
    {
        // Matching is on exact text, and Version.ToString prints only the components the version
        // was built with. A version built from 2.1 prints "2.1" and matches; one built from 2.1.0
        // prints "2.1.0" and gets the latest adapter.
        var res = Create(version.ToString());
        // Setup is virtual and does nothing in the latest adapter, but it runs here so every
        // adapter handed out has been set up.
        res.Setup();
        return res;
    }

    private IDebugSignalrProtocolAdapter Create(string version)
    {
        return version.ToString() switch
        {
            "1.0.1" => _adapterV1Factory.Invoke(),
            "2.0.0" => _adapterV2Factory.Invoke(),
            "2.1" => _adapterV21Factory.Invoke(),
            _ => _adapterFactory.Invoke(),
        };
    }
}
