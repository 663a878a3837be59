using UiPath.Robot.Core;

namespace UiPath.Service.Core.Telemetry;

/// <summary>
/// The event sent when the robot service starts: whether jobs log in to the console by default and
/// whether the server connection comes from the environment.
/// </summary>
public sealed class RobotServiceStartTelemetry : RobotTelemetryBase
{
    public RobotServiceStartTelemetry(bool loginToConsoleDefault) => LoginToConsoleDefault = loginToConsoleDefault;

    public bool LoginToConsoleDefault { get; }

    public bool ConnectionFromEnvironment { get; init; }

    public static void TrackRobotServiceStartEvent(IEnvironment environment, bool loginToConsoleDefault)
    {
        var telemetry = new RobotServiceStartTelemetry(loginToConsoleDefault)
        {
            ConnectionFromEnvironment = environment.GetEnvironmentVariable("ORCHESTRATOR_URL") != null,
        };
        // No telemetry client is registered here: the event goes to the trace listeners.
        System.Diagnostics.Trace.TraceInformation("RobotService.Start " + Newtonsoft.Json.JsonConvert.SerializeObject(telemetry.GetPayload()));
    }
}

/// <summary>
/// Gives the identity that the telemetry of a job carries.
/// </summary>
public interface ITelemetryIdentityProvider
{
    TelemetryIdentity GetIdentity();
}
