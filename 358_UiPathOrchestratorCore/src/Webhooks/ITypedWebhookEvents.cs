/*
 * Raises webhook events with typed payloads for scheduling, queue items and sessions; scheduling
 * and queue triggers return void, while session triggers return a Task for the caller to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Scheduling;

namespace UiPath.Orchestrator.Core.Webhooks
{
    public interface ITypedWebhookEvents
    {
        // scheduling events
        void TriggerJobsCreatedEvent(StartProcessArgs args, IEnumerable<UiJob> jobs);
        /// <summary>
        /// startProcessArgs defaults to null, so callers without start arguments can still report
        /// the failure reason.
        /// </summary>
        void TriggerScheduleFailedEvent(Model.UiProcessSchedule schedule, string reason, StartProcessArgs startProcessArgs = null);

        // queue events
        void TriggerQueueItemsAbandoned(IEnumerable<UiQueueItem> queueItems);

        // session events
        Task TriggerSessionUpdatedEventAsync(SessionData session);
        Task TriggerSessionUpdatedEventAsync(UiSession session, MachineContext machineContext = null);
        Task TriggerSessionUpdatedEventsAsync(IEnumerable<SessionData> sessions, bool deduplication = true);
    }
}
