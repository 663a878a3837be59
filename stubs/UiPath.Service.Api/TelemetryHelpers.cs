// Stand-in for the telemetry names of the robot service's client library: the containers that events are filed under.
namespace UiPath.Service.Api
{
    /// <summary>
    /// Names that the products' telemetry events are filed under.
    /// </summary>
    public static class TelemetryHelpers
    {
        /// <summary>The container of the desktop designer's events.</summary>
        public const string StudioContainerName = "Studio";

        /// <summary>The container of the robot service's events.</summary>
        public const string RobotContainerName = "Robot";

        /// <summary>The name the remote debugging agent's requests go out under.</summary>
        public const string RemoteDebuggingApplicationName = "RemoteDebuggingAgent";

        /// <summary>The name the later remote agent's requests go out under.</summary>
        public const string RemoteAgentApplicationName = "RemoteAgent";

        public const string StudioApplicationName = "Studio";
    }
}
