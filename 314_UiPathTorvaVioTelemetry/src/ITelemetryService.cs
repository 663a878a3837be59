using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry
{
    /// <summary>
    /// Telemetry service wrapper that simplify the collect and send process
    /// </summary>
    public interface ITelemetryService
    {
        /// <summary>
        /// Create an Operation.
        /// </summary>
        /// <param name="operationName">Just a name</param>
        /// <returns>An instance of IOperation</returns>
        IOperation StartOperation(string operationName);

        /// <summary>
        /// An extended Start method to allow more flexibility over previous one
        /// </summary>
        /// <param name="operation">A TelemetryOperation for finer functionality</param>
        /// <returns>An instance of IOperation</returns>
        IOperation StartOperation(TelemetryOperation operation);

        /// <summary>
        /// Store an event
        /// </summary>
        /// <param name="eventName">Just a name</param>
        void TrackEvent(string eventName);

        /// <summary>
        /// An extended tracking method
        /// </summary>
        /// <param name="ev">A TelemetryEvent for finder capabilities</param>
        void TrackEvent(TelemetryEvent ev);
    }
}
