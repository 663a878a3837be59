using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Settings;

namespace UiPath.Service.Core.Telemetry;

/// <summary>
/// Builds the identity that the service's telemetry carries: the server of the current connection
/// and how the robot is connected, read at each call, with the given cloud user id.
/// </summary>
public sealed class TelemetryIdentityProvider : ITelemetryIdentityProvider
{
    private readonly IOrchestratorState _orchestratorState;
    private readonly IRobotSettings _robotSettings;

    public TelemetryIdentityProvider(IOrchestratorState orchestratorState, IRobotSettings robotSettings)
    {
        _orchestratorState = orchestratorState;
        _robotSettings = robotSettings;
    }

    public TelemetryIdentity CreateIdentity(string cloudUserId)
    {
        var identity = new TelemetryIdentity { CloudUserId = cloudUserId };
        var connectionSettings = _robotSettings?.ConnectionSettings;
        identity.SetContextProperties(_orchestratorState?.Settings, null,
            connectionSettings == null ? ConnectionType.Undefined : connectionSettings.GetConnectionType());
        return identity;
    }

    public TelemetryIdentity GetIdentity() => CreateIdentity(null);
}
