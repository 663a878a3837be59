/*
 * Resolves which enabled webhooks of a tenant receive an event type, caching the result per tenant
 * and event type. On a cache miss, the query runs in its own unit of work scoped to that tenant,
 * and cached entries are turned into subscribers on every call.
 */
using Abp.Domain.Uow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Webhooks;
using UiPath.Orchestrator.Webhooks;

namespace UiPath.Orchestrator.Application.Webhooks;

public class DefaultEventSubscribersStore : IEventSubscribersStore
{
    private readonly IUiPathRepository<UiWebhook> _webhookRepository;
    private readonly IUnitOfWorkManager _uowManager;
    private readonly IWebhookCache _cache;

    public DefaultEventSubscribersStore(
        IUiPathRepository<UiWebhook> webhookRepository,
        IUnitOfWorkManager uowManager,
        IWebhookCache cache)
    {
        _webhookRepository = webhookRepository;
        _uowManager = uowManager;
        _cache = cache;
    }

    public async Task<IEnumerable<IWebhook>> GetSubscribersAsync(int tenantId, string eventType, long? eventSourceId)
    {
        WebhookCacheData[] webhooks = await _cache.GetAsync(tenantId, eventType, async () =>
        {
            // RequiresNew keeps the lookup apart from any caller's transaction, and SetTenantId
            // makes the repository's tenant filtering apply to the requested tenant.
            using (IUnitOfWorkCompleteHandle uow = _uowManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
            using (_uowManager.Current.SetTenantId(tenantId))
            {
                WebhookCacheData[] webhooks = await FindSubscribedWebhooks(eventType).ToArrayAsync();

                await uow.CompleteAsync();

                return webhooks;
            }
        });

        return webhooks.Select(x => new EventSubscriber(x.Id.ToString(), x.Url, x.AllowInsecureSsl, x.Secret)).ToArray();
    }

    /// <summary>
    /// A webhook matches if it is enabled and either subscribes to all events or lists this exact
    /// event type; the projection keeps only the values that subscribers and the cache need.
    /// </summary>
    private IQueryable<WebhookCacheData> FindSubscribedWebhooks(string eventType) =>
        _webhookRepository.GetAll()
            .Where(x => x.Enabled)
            .Where(x => x.SubscribeToAllEvents || x.Events.Any(e => e.EventType == eventType))
            .Select(x => new WebhookCacheData
            {
                Id = x.Id,
                Url = x.Url,
                AllowInsecureSsl = x.AllowInsecureSsl,
                Secret = x.Secret
            });
}
