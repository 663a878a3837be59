/*
 * Base for telemetry data. Each instance owns a TelemetryIdentity, which WithContext fills in
 * place before returning the same object for chaining; GetPayload defaults to the object itself.
 */
using UiPath.Service.Api;
using UiPath.Service.Orchestrator.Core;

namespace UiPath.Service.Core.Telemetry;

public abstract class RobotTelemetryBase
{
    public TelemetryIdentity Identity { get; } = new();

    public virtual object GetPayload()
    {
        return this;
    }

    public RobotTelemetryBase WithContext(IOrchestratorSettings orchestratorSettings, string installationId, ConnectionType connectionType)
    {
        Identity.SetContextProperties(orchestratorSettings, installationId, connectionType);
        return this;
    }
}
