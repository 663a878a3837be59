/*
 * Per-event telemetry that records lifecycle stages from receipt to outcome and exposes a snapshot
 * dictionary; failures carry a context.
 */
using System.Collections.Generic;

namespace UiPath.WebhookService.Telemetry
{
    public interface IEventTelemetry
    {
        string EventType { get; }
        void RecordMessageReceived();
        void RecordEventCreated();
        void RecordEventStartProcessing();
        void RecordEventProcessed(bool success, string failureContext = null);
        Dictionary<string, object> Telemetry { get; }
    }
}
