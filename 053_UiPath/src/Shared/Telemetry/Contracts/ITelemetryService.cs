/*
 * Telemetry service. Events are tracked with no return value, while operations return an
 * IOperation handle. IsEnabled reports whether tracking is on.
 */
using TelemetryClient.Contracts;

namespace UiPath.Shared.Telemetry.Contracts
{
    internal interface ITelemetryService
    {
        bool IsEnabled { get; }

        void Track(BasicEvent basicEvent);

        IOperation Track(BasicOperation basicOperation);

        /// <summary>
        /// name is optional and defaults to null.
        /// </summary>
        void TrackEvent<T>(T data, string name = null);

        IOperation TrackOperation<T>(T data, string name = null);

        IOperation TrackExecutionOperation(ExecutionOperation data);
    }
}
