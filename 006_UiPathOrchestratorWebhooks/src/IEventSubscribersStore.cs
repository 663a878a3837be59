/*
 * Looks up the webhooks subscribed to an event type for a tenant, optionally narrowed by a source
 * id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks
{
    public interface IEventSubscribersStore
    {
        Task<IEnumerable<IWebhook>> GetSubscribersAsync(int tenantId, string eventType, long? eventSourceId);
    }
}
