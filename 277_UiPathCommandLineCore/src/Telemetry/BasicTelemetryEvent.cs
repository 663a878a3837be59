/*
 * Event counterpart of BasicOperation: the generic subclass keeps name and container on the
 * TelemetryEvent base and stores the payload in Data, which, unlike BasicOperation<T>.Data, has no
 * TelemetryProperty attribute.
 */
using TelemetryClient.Contracts.Attributes;
using TelemetryClient.Contracts.Model;

namespace UiPath.CommandLine.Core.Telemetry
{
    internal class BasicTelemetryEvent : TelemetryEvent
    {
        public BasicTelemetryEvent(string name, string container)
            : base(name, container)
        {
        }
    }

    internal class BasicTelemetryEvent<T> : BasicTelemetryEvent
    {
        public BasicTelemetryEvent(string name, T data, string container)
            : base(name, container)
        {
            this.Data = data;
        }

        public T Data { get; set; }
    }
}
