// Stand-in for the telemetry names of the robot service's client library: the containers that events are filed under,
// an application's telemetry configuration and (on .NET) its telemetry client.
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

        /// <summary>
        /// The application's telemetry configuration: the file "telemetry.{application}.json" beside the program when
        /// there is one, else one that names the application and leaves on or off unsaid.
        /// </summary>
        public static global::TelemetryClient.Implementations.Configuration.Model.TelemetryConfiguration GetConfiguration(string applicationName)
        {
            var path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, $"telemetry.{applicationName}.json");
            var configuration = System.IO.File.Exists(path)
                ? System.Text.Json.JsonSerializer.Deserialize<global::TelemetryClient.Implementations.Configuration.Model.TelemetryConfiguration>(System.IO.File.ReadAllText(path))
                : null;
            configuration ??= new global::TelemetryClient.Implementations.Configuration.Model.TelemetryConfiguration();
            configuration.ApplicationName ??= applicationName;
            return configuration;
        }

#if NET
        /// <summary>A telemetry client of the application (the telemetry stand-in sends nothing).</summary>
        public static global::TelemetryClient.Contracts.ITelemetryClient CreateTelemetryClient(string applicationName) =>
            new global::TelemetryClient.Implementations.Configuration.TelemetryClientBuilder()
                .WithConfig(new global::TelemetryClient.Implementations.Configuration.Model.TelemetryConfiguration { ApplicationName = applicationName, IsEnabled = true })
                .Build();
#endif
    }
}
