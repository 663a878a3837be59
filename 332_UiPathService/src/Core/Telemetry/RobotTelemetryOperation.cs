/*
 * Operation counterpart of RobotTelemetryEvent: a named operation in the robot container whose
 * TelemetryPayload is computed from the wrapped data's GetPayload on each read.
 */
using TelemetryClient.Contracts.Model;
using static UiPath.Service.Api.TelemetryHelpers;

namespace UiPath.Service.Core.Telemetry;

public sealed class RobotTelemetryOperation : TelemetryOperation, IRobotTelemetry
{
    private readonly RobotTelemetryBase _telemetryData;

    public object TelemetryPayload => _telemetryData.GetPayload();

    public RobotTelemetryOperation(string name, RobotTelemetryBase telemetryData)
        : base(name, RobotContainerName)
    {
        _telemetryData = telemetryData;
    }
}
