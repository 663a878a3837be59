using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Analytics.Contracts
{
    public static class TelemetryProviderExtensions
    {
        /// <summary>Sends an event by name with the properties of a list.</summary>
        public static void FireEvent(this ITelemetryProvider telemetryProvider, string eventName, IEnumerable<(string Name, object Value)> properties) =>
            telemetryProvider.FireEvent(eventName, properties.ToArray());
    }
}
