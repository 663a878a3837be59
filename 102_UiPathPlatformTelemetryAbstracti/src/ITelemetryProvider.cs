using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Platform.Telemetry.Abstractions
{
    /// <summary>
    /// Sends operations, events, metrics and exceptions to a telemetry back end.
    /// </summary>
    public interface ITelemetryProvider
    {
        void TrackOperation(OperationOptions operationOptions, Action operation);

        Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation);

        Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation);

        void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        void TrackMetric(string name, double value, IDictionary<string, string> properties = null);

        void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);
    }
}
