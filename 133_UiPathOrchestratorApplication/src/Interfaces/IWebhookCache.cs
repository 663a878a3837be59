using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Webhooks;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// The webhooks of a tenant that subscribe to an event type, loaded once by the given factory.
    /// </summary>
    public interface IWebhookCache
    {
        Task<WebhookCacheData[]> GetAsync(int tenantId, string eventType, Func<Task<WebhookCacheData[]>> factory);
    }
}
