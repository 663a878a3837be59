using Newtonsoft.Json;
using TelemetryClient;
using TelemetryClient.Contracts;
using UiPath.Shared.Telemetry.Contracts;

namespace UiPath.Shared.Telemetry.Services
{
    /// <summary>
    /// The designers' telemetry: events and operations go to the design-time telemetry client that the
    /// package's registration builds; before that (or without a host) nothing is tracked.
    /// </summary>
    internal class DesignTimeTelemetryService : ITelemetryService
    {
        internal static ITelemetryClient Client { get; set; }

        public bool IsEnabled => Client != null;

        public void Track(BasicEvent basicEvent)
        {
            Client?.TrackEvent(basicEvent);
        }

        public IOperation Track(BasicOperation basicOperation)
        {
            return Client?.StartOperation(basicOperation);
        }

        /// <summary>The data goes as a JSON object, under the given name or else its type's name.</summary>
        public void TrackEvent<T>(T data, string name = null)
        {
            Client?.TrackEvent(ToEvent(data, name));
        }

        public IOperation TrackOperation<T>(T data, string name = null)
        {
            return Client?.StartOperation(ToEvent(data, name));
        }

        public IOperation TrackExecutionOperation(ExecutionOperation data)
        {
            return Client?.StartOperation(data);
        }

        private static IEvent ToEvent<T>(T data, string name)
        {
            return new DynamicTelemetryEvent(name ?? typeof(T).Name, JsonConvert.SerializeObject(data));
        }
    }
}
