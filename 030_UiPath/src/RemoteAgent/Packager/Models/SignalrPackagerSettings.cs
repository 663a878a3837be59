/*
 * Builds packager connection settings from packager options: protocol version and server URL come
 * from the options, and IsAliveEnabled is set to false.
 */
using SignalrSettings = UiPath.Executor.Debugger.Client.SignalR.Models.SignalrDebugSettings;

namespace UiPath.RemoteAgent.Packager.Models;

public class SignalrPackagerSettings : SignalrSettings
{
    public SignalrPackagerSettings(PackagerOptions options) : base(options)
    {
        ProtocolVersion = options.ProtocolVersion;
        ServerUrl = options.OrchestratorUrl;
        IsAliveEnabled = false;
    }
}
