/*
 * Tracks one webhook event's lifecycle and sends each stage to two sinks: metrics through the
 * recorder and service-wide counts through the health object. Receipt, creation and start each
 * emit a count of 1 under their metric name. The outcome stamps the end time, failure flag and
 * context, counts processed or failed, then sends the whole snapshot as an event. Start and end
 * times stay null until their stage is recorded.
 */
using System;
using System.Collections.Generic;
using UiPath.WebhookService.Health;

namespace UiPath.WebhookService.Telemetry
{
    public class WebhookEventTelemetry : IEventTelemetry
    {
        private readonly ITelemetryRecorder _serviceTelemetry;
        private readonly IServiceHealth _serviceHealth;

        public WebhookEventTelemetry(string id, string sid, string type, ITelemetryRecorder serviceTelemetry,
            IServiceHealth serviceHealth)
        {
            EventId = id;
            SubscriberId = sid;
            EventType = type;
            CreationTime = DateTime.UtcNow;
            _serviceTelemetry = serviceTelemetry;
            _serviceHealth = serviceHealth;
        }

        public string EventType { get; }

        private string EventId { get; }
        private string SubscriberId { get; }
        private DateTime CreationTime { get; }
        private DateTime? StartProcessing { get; set; }
        private DateTime? EndProcessing { get; set; }
        private bool Failed { get; set; }
        private string FailureContext { get; set; }

        /// <summary>
        /// A new dictionary is built on each read, so callers get a snapshot; unset times appear as
        /// null and set times use round-trip format.
        /// </summary>
        public Dictionary<string, object> Telemetry => new Dictionary<string, object>
        {
            { "EventId", EventId },
            { "EventType", EventType },
            {"CreationTime", CreationTime.ToString("o")},
            {"StartProcessing", StartProcessing?.ToString("o")},
            {"EndProcessing", EndProcessing?.ToString("o")},
            {"Failed", Failed.ToString()},
            {"FailureContext", FailureContext }
        };

        public void RecordEventCreated()
        {
            _serviceTelemetry.RecordServiceMetric(TelemetryMetrics.NumberOfEventsAdded, 1, this);
        }

        public void RecordMessageReceived()
        {
            _serviceHealth.RecordEventReceived();
            _serviceTelemetry.RecordServiceMetric(TelemetryMetrics.NumberOfEventsReceived, 1, this);
        }

        public void RecordEventProcessed(bool success, string failureContext = null)
        {
            // A failure must give a reason: false with a null or empty context throws before
            // anything is recorded.
            if (!success && string.IsNullOrEmpty(failureContext))
                throw new ArgumentException("Why did this Event fail?", nameof(failureContext));

            EndProcessing = DateTime.UtcNow;
            Failed = !success;
            FailureContext = failureContext;
            _serviceTelemetry.RecordServiceMetric(
                success ? TelemetryMetrics.NumberOfEventsProcessed : TelemetryMetrics.NumberOfEventsFailed, 1, this);
            _serviceHealth.RecordEventProcessed(success);
            // Sent last so the recorded event carries the end time and failure fields set above.
            _serviceTelemetry.RecordEvent(this);
        }

        public void RecordEventStartProcessing()
        {
            StartProcessing = DateTime.UtcNow;
            _serviceTelemetry.RecordServiceMetric(TelemetryMetrics.NumberOfEventsProcessing, 1, this);
        }
    }
}
