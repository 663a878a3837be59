using System.Text.RegularExpressions;
using TelemetryClient.Contracts;
using TelemetryClient.Implementations.Configuration;
using TelemetryConfiguration = TelemetryClient.Implementations.Configuration.Model.TelemetryConfiguration;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.Service.Api;

namespace UiPath.Studio.Analytics
{
    /// <summary>
    /// Carries the activities' serialized telemetry to the studio's telemetry client, with the analytics context of
    /// the open project; nothing is sent while the configuration has telemetry off.
    /// </summary>
    public class TelemetryProxy : ITelemetryProxy
    {
        private static readonly Regex s_eventName = new Regex("\"Name\"\\s*:\\s*\"(?<name>[^\"]*)\"");
        private readonly TelemetryConfiguration _configuration;
        private readonly ITelemetryClient _client;

        public TelemetryProxy(TelemetryConfiguration configuration, AnalyticsContext context)
        {
            _configuration = configuration;
            Context = context;
            _client = new TelemetryClientBuilder().WithConfig(configuration).Build();
        }

        /// <summary>Where the events happen (the open project); null while telemetry is off.</summary>
        public AnalyticsContext Context { get; }

        /// <summary>Sends the event (a JSON object that names it) under the studio's container.</summary>
        public void Send(string serializedTelemetry)
        {
            if (_configuration?.IsEnabled != true || string.IsNullOrEmpty(serializedTelemetry))
            {
                return;
            }

            var name = s_eventName.Match(serializedTelemetry);
            _client.TrackEvent(new global::TelemetryClient.DynamicTelemetryEvent(name.Success ? name.Groups["name"].Value : string.Empty, serializedTelemetry, TelemetryHelpers.StudioContainerName));
        }
    }
}
