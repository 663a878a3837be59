/*
 * Contract for an event in processing: Start marks it begun, and Complete, Skipped or Fail finish
 * it and settle Completion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.WebhookService.Model;

namespace UiPath.WebhookService.Domain
{
    public interface IEvent
    {
        Task<bool> Completion { get; }
        EventDto Payload { get; }
        void Start();
        void Complete();
        void Skipped(string reason);
        void Fail(string failureContext);
        Dictionary<string, object> Telemetry { get; }
    }
}
