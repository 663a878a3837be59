using System;
using System.Collections.Generic;
using TelemetryClient.Contracts;
using TelemetryClient.Implementations.Serialization;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Telemetry;

namespace UiPath.ContactCenter.Shared.Telemetry
{
    /// <summary>
    /// Gives activities a telemetry client that hands each event and ended operation, serialized,
    /// to the runtime's telemetry proxy. Without a runtime or proxy there is no client (null).
    /// </summary>
    public static class TelemetryProvider
    {
        public static ITelemetryClient GetClient(IWorkflowRuntime runtime)
            => runtime?.TelemetryProxy == null ? null : new ProxyTelemetryClient(runtime.TelemetryProxy);

        private class ProxyTelemetryClient : ITelemetryClient
        {
            private readonly ITelemetryProxy _proxy;
            private readonly TelemetrySerializer _serializer = new TelemetrySerializer();

            public ProxyTelemetryClient(ITelemetryProxy proxy) => _proxy = proxy;

            public void TrackEvent(IEvent telemetryEvent) => _proxy.Send(_serializer.Serialize(telemetryEvent));

            public IOperation StartOperation(IEvent operation)
                => new ProxyOperation(operation.Name, () => _proxy.Send(_serializer.Serialize(operation)));
        }

        private class ProxyOperation : IOperation
        {
            private readonly Action _end;
            private bool _ended;

            public ProxyOperation(string name, Action end)
            {
                Name = name;
                _end = end;
            }

            public string Name { get; }
            public bool Success { get; set; }
            public IReadOnlyCollection<IEvent> Events { get; } = new IEvent[0];

            public void Dispose()
            {
                if (_ended) return;
                _ended = true;
                _end();
            }
        }
    }
}
