using System;
using System.Globalization;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Runtime.Caching;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Model.Webhooks;

namespace UiPath.Orchestrator.Application.Caching
{
    /// <summary>
    /// The subscribed webhooks per tenant and event type, in the framework's cache.
    /// </summary>
    public class WebhookCache : IWebhookCache, ISingletonDependency
    {
        private readonly ICacheManager _cacheManager;

        public WebhookCache(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        public Task<WebhookCacheData[]> GetAsync(int tenantId, string eventType, Func<Task<WebhookCacheData[]>> factory)
        {
            return _cacheManager
                .GetCache<string, WebhookCacheData[]>(string.Format(CultureInfo.InvariantCulture, UiCacheNames.Webhooks, tenantId))
                .GetAsync(eventType, _ => factory());
        }
    }
}
