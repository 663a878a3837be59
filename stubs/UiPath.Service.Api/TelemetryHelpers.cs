// Stand-in for the telemetry names of the robot service's client library: the containers that events are filed under,
// and (on .NET) an application's telemetry client.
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

        /// <summary>The name the assistant's events go out under (through the user host, part 106).</summary>
        public const string AssistantApplicationName = "Assistant";

#if NET
        /// <summary>A telemetry client of the application (the telemetry stand-in sends nothing).</summary>
        public static global::TelemetryClient.Contracts.ITelemetryClient CreateTelemetryClient(string applicationName) =>
            new global::TelemetryClient.Implementations.Configuration.TelemetryClientBuilder()
                .WithConfig(new global::TelemetryClient.Implementations.Configuration.Model.TelemetryConfiguration { ApplicationName = applicationName, IsEnabled = true })
                .Build();
#endif
    }
}
