/*
 * Builds typed webhook payloads for created jobs, abandoned queue items, failed schedules and
 * updated robot sessions, and passes them to the webhook event bus. Jobs and queue items are
 * projected to DTOs with the mapper, and queue items produce one event per queue definition.
 * Session events pass through a named cache of each session's last seen RobotState. Only sessions
 * whose state changed since the last event are sent, and a payload left with none is dropped.
 * Failed schedules use TriggerImmediate; every other event uses Trigger.
 */
using Abp.Runtime.Caching;
using AutoMapper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto.Events;
using UiPath.Orchestrator.Application.Dto.Jobs;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Core.Webhooks;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Webhooks;

namespace UiPath.Orchestrator.Application.Webhooks
{
    public sealed class TypedWebhookEvents : ITypedWebhookEvents
    {
        private readonly IWebhookEventBus _eventBus;
        /// <summary>
        /// Maps a session id to the last RobotState sent for it in a session event.
        /// </summary>
        private readonly ITypedCache<long, RobotState?> _lastSeenStateCache;
        private readonly IMapper _mapper;

        public TypedWebhookEvents(IWebhookEventBus eventBus, ICacheManager cacheManager, IMapper mapper)
        {
            _eventBus = eventBus;
            _lastSeenStateCache = cacheManager.GetCache<long, RobotState?>(UiPathConsts.WebhookSessionLastSeenStatusCache);
            _mapper = mapper;
        }

        /// <summary>
        /// Trigger event about a start operation.
        /// </summary>
        /// <remarks>
        /// When no <paramref name="args"/> is provided, the trigger is a consequence of managed operation (e.g. schedule triggered).
        /// </remarks>
        public void TriggerJobsCreatedEvent(StartProcessArgs args, IEnumerable<UiJob> jobs)
        {
            if (jobs is null) throw new ArgumentNullException(nameof(jobs));
            // Any, First and the projection each enumerate jobs, so a lazy sequence is evaluated
            // more than once.
            if (!jobs.Any()) throw new ArgumentException("Jobs sequence must contain at least one element", nameof(jobs));

            // The first job alone supplies the context for the whole batch.
            var context = jobs.First();

            var eventPayload = new JobsCreatedEventDto(
                _mapper.Project<UiJob, JobDto>(jobs, nameof(UiJob.Release), nameof(UiJob.Robot)),
                args);

            _eventBus.Trigger(eventPayload.WithContext(context));
        }

        /// <summary>
        /// Trigger event about abandoned queue items.
        /// </summary>
        public void TriggerQueueItemsAbandoned(IEnumerable<UiQueueItem> queueItems)
        {
            // Items are split by QueueDefinitionId, each group using its first item as context.
            // For example, five items across two queues raise two events, and an empty sequence
            // raises none.
            foreach (var grouping in queueItems.GroupBy(x => x.QueueDefinitionId))
            {
                var context = grouping.First();

                var eventPayload = new QueueItemsAbandonedEventDto(
                    _mapper.Project<UiQueueItem, QueueItemDto>(grouping, nameof(UiQueueItem.Metadata)));

                _eventBus.Trigger(eventPayload.WithContext(context));
            }
        }

        /// <summary>
        /// Trigger event about a failed schedule.
        /// </summary>
        public void TriggerScheduleFailedEvent(UiProcessSchedule schedule, string reason, StartProcessArgs startProcessArgs = null)
        {
            if (schedule is null) throw new ArgumentNullException(nameof(schedule));

            var eventPayload = new ProcessScheduleFailedEventDto(schedule, reason, startProcessArgs);

            _eventBus.TriggerImmediate(eventPayload.WithContext(schedule));
        }

        public Task TriggerSessionUpdatedEventAsync(SessionData session)
        {
            return TriggerSessionUpdatedEventAsync(new SessionUpdatedEventData(session));
        }

        public async Task TriggerSessionUpdatedEventsAsync(
            IEnumerable<SessionData> sessions,
            bool deduplication = true)
        {
            // Sessions are grouped by tenant and organization unit, and each group becomes one
            // payload.
            var sessionGroups = sessions
                .Select(x => new SessionUpdatedEventData(x))
                .ToLookup(x => (x.TenantId, x.OrganizationUnitId));

            foreach (var sessionGroup in sessionGroups)
            {
                // Indexing the lookup with the group's own key returns the same sessions as the
                // group.
                var eventPayload = new SessionEventDto(
                    sessionGroup.Key.TenantId,
                    sessionGroup.Key.OrganizationUnitId,
                    sessionGroups[sessionGroup.Key]);

                // With deduplication off, every group is sent and the last seen cache is neither
                // read nor updated.
                if (!deduplication || await ShouldExecuteAsync(eventPayload))
                {
                    _eventBus.Trigger(eventPayload);
                }
            }
        }

        public Task TriggerSessionUpdatedEventAsync(UiSession session, MachineContext machineContext = null)
        {
            return TriggerSessionUpdatedEventAsync(new SessionUpdatedEventData(session, machineContext));
        }

        /// <summary>
        /// Checks if individual <see cref="SessionDto">sessions</see> have status change since the last time they were fetched.
        /// If not, it will remove them from the payload.
        /// </summary>
        private async Task<bool> ShouldExecuteAsync(SessionEventDto payload)
        {
            var changedSessions = new List<Dto.Events.Wrappers.WebhookSessionDto>(capacity: 1);

            foreach (var session in payload.Sessions)
            {
                var lastSeenState = await _lastSeenStateCache.GetOrDefaultAsync(session.SessionId);

                // A cache miss returns null, so a session's first non-null state counts as a
                // change. For example, cached A with incoming A is dropped, while incoming B is
                // kept and B is cached.
                if (lastSeenState != session.State)
                {
                    await _lastSeenStateCache.SetAsync(session.SessionId, session.State);
                    changedSessions.Add(session);

                }
            }

            // The payload's session list is replaced even when nothing changed, so callers see
            // only the changed sessions.
            payload.Sessions = changedSessions;
            return changedSessions.Count > 0;
        }

        private async Task TriggerSessionUpdatedEventAsync(SessionUpdatedEventData eventData)
        {
            // New sessions raise no event and leave the cache untouched; the batch method has no
            // such check.
            if (eventData.IsNew)
            {
                return;
            }

            var eventPayload = new SessionEventDto(eventData);

            if (await ShouldExecuteAsync(eventPayload))
            {
                _eventBus.Trigger(eventPayload);
            }
        }
    }
}
