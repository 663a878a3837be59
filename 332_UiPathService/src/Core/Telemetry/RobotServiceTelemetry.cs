using System.Diagnostics;

namespace UiPath.Service.Core.Telemetry;

/// <summary>
/// The robot service's telemetry source: its operations and events are activities of
/// RobotActivitySource, which RobotTelemetryHosting listens to.
/// </summary>
public sealed class RobotServiceTelemetry
{
    public static readonly ActivitySource RobotActivitySource = new("UiPath.Robot.Service");

    private static readonly RobotServiceTelemetry _instance = new();

    private RobotServiceTelemetry()
    {
    }

    public static RobotServiceTelemetry Instance() => _instance;
}
