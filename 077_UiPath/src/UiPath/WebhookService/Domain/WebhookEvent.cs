/*
 * Wraps an event payload with its telemetry and a one-shot completion signal. Start records that
 * processing began. Complete, Skipped and Fail each record the outcome, then settle Completion
 * with true for success or skip and false for failure. TrySetResult lets only the first finishing
 * call set the task's result, though each call still records telemetry.
 */
using System;
using System.Collections.Generic;
using UiPath.WebhookService.Model;
using System.Threading.Tasks;
using UiPath.WebhookService.Telemetry;

namespace UiPath.WebhookService.Domain
{
    internal class WebhookEvent : IEvent
    {
        private IEventTelemetry _eventTelemetry;
        private TaskCompletionSource<bool> _completion;
        
        public WebhookEvent(EventDto dto, IEventTelemetry telemetry)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            if (telemetry == null)
                throw new ArgumentNullException(nameof(telemetry));

            Payload = dto;
            // Continuations of Completion run asynchronously, so code awaiting it does not run
            // inline inside Complete, Skipped or Fail.
            _completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _eventTelemetry = telemetry;
        }
        
        /// <summary>
        /// A Task that completes when this event is
        /// marked as processed.
        ///
        /// It will return true if it succeeds
        ///        false if it fails
        /// </summary>
        public Task<bool> Completion => _completion.Task;

        public EventDto Payload { get; }

        public Dictionary<string, object> Telemetry => _eventTelemetry.Telemetry;

        public void Start()
        {
            _eventTelemetry.RecordEventStartProcessing();
        }
        
        public void Complete()
        {
            _eventTelemetry.RecordEventProcessed(true);
            _completion?.TrySetResult(true);
        }

        public void Skipped(string reason)
        {
            _eventTelemetry.RecordEventProcessed(false, reason);
            // A skip settles Completion with true, so awaiters see success while telemetry logs it
            // as unsuccessful.
            _completion?.TrySetResult(true);
        }

        public void Fail(string failureContext)
        {
            _eventTelemetry.RecordEventProcessed(false, failureContext);
            _completion?.TrySetResult(false);
        }
    }
}
