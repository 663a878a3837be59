using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Platform.Telemetry.Abstractions
{
    /// <summary>
    /// Provider used when telemetry is off: operations still run, nothing is recorded.
    /// </summary>
    public sealed class NullTelemetryProvider : ITelemetryProvider
    {
        public void TrackOperation(OperationOptions operationOptions, Action operation)
        {
            operation();
        }

        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation)
        {
            return operation();
        }

        public Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation)
        {
            return operation();
        }

        public void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
        }

        public void TrackMetric(string name, double value, IDictionary<string, string> properties = null)
        {
        }

        public void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
        }
    }
}
