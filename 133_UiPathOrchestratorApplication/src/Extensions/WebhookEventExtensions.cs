using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Webhooks;

namespace UiPath.Orchestrator.Application.Extensions
{
    /// <summary>
    /// Helpers for raising webhook events about entities.
    /// </summary>
    public static class WebhookEventExtensions
    {
        /// <summary>
        /// The event in the tenant and folder of the job.
        /// </summary>
        public static T WithContext<T>(this T payload, UiJob job) where T : LedgerBaseEvent
            => payload.WithContext(job.TenantId, job.OrganizationUnitId);

        public static T WithContext<T>(this T payload, UiQueueItem queueItem) where T : LedgerBaseEvent
            => payload.WithContext(queueItem.TenantId, queueItem.OrganizationUnitId);

        public static T WithContext<T>(this T payload, UiProcessSchedule schedule) where T : LedgerBaseEvent
            => payload.WithContext(schedule.TenantId, schedule.OrganizationUnitId);

        private static T WithContext<T>(this T payload, int tenantId, long? organizationUnitId) where T : LedgerBaseEvent
        {
            payload.TenantId = tenantId;
            payload.OrganizationUnitId = organizationUnitId;
            return payload;
        }

        /// <summary>
        /// Maps loaded entities to their DTOs; the named navigation members are the ones the caller
        /// loaded with them.
        /// </summary>
        public static IEnumerable<TDestination> Project<TSource, TDestination>(this IMapper mapper, IEnumerable<TSource> sources, params string[] loadedMembers)
            => sources.Select(x => mapper.Map<TSource, TDestination>(x)).ToList();

        /// <summary>
        /// Raises the event once the current unit of work completes (at once without one).
        /// </summary>
        public static void Trigger(this IWebhookEventBus eventBus, IWebhookEvent webhookEvent)
            => eventBus.TriggerAsync(webhookEvent).GetAwaiter().GetResult();

        public static void TriggerImmediate(this IWebhookEventBus eventBus, IWebhookEvent webhookEvent)
            => eventBus.TriggerImmediateAsync(webhookEvent).GetAwaiter().GetResult();
    }
}
