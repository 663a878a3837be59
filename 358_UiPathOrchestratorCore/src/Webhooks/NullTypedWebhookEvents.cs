/*
 * Implements the typed webhook event interface with methods that do nothing. Code holding it can
 * raise job, queue, schedule and session events without any webhook being sent. The synchronous
 * triggers have empty bodies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Scheduling;

namespace UiPath.Orchestrator.Core.Webhooks
{
    internal sealed class NullTypedWebhookEvents : ITypedWebhookEvents
    {
        public void TriggerJobsCreatedEvent(StartProcessArgs args, IEnumerable<UiJob> jobs)
        {
        }

        public void TriggerQueueItemsAbandoned(IEnumerable<UiQueueItem> queueItems)
        {
        }

        public void TriggerScheduleFailedEvent(UiProcessSchedule schedule, string reason, StartProcessArgs startProcessArgs = null)
        {
        }

        /// <summary>
        /// Each asynchronous trigger returns an already-completed task, so awaiting it finishes at
        /// once and never throws. The arguments, including null ones, are ignored.
        /// </summary>
        public Task TriggerSessionUpdatedEventAsync(SessionData session)
        {
            return Task.CompletedTask;
        }

        public Task TriggerSessionUpdatedEventAsync(UiSession session, MachineContext machineContext = null)
        {
            return Task.CompletedTask;
        }

        public Task TriggerSessionUpdatedEventsAsync(IEnumerable<SessionData> sessions, bool deduplication)
        {
            return Task.CompletedTask;
        }
    }
}
