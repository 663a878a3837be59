/*
 * Wraps telemetry payloads as operations: the generic subclass passes name and container to the
 * TelemetryOperation base and keeps the payload in Data, which carries the TelemetryProperty
 * attribute.
 */
using TelemetryClient.Contracts.Attributes;
using TelemetryClient.Contracts.Model;

namespace UiPath.CommandLine.Core.Telemetry
{
    internal class BasicOperation : TelemetryOperation
    {
        public BasicOperation(string name, string container)
            : base(name, container)
        {
        }
    }

    internal class BasicOperation<T> : BasicOperation
    {
        public BasicOperation(string name, T data, string container)
            : base(name, container)
        {
            this.Data = data;
        }

        [TelemetryProperty]
        public T Data { get; set; }
    }
}
