using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.Caching;
using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Core.Model.Webhooks;
using Xunit;

namespace Enterprise.Tests.P133;

public class EventSubscribersStoreTests
{
    [Fact]
    public async Task An_event_goes_to_the_tenant_s_enabled_webhooks_that_want_it_and_the_list_is_cached_per_event_type()
    {
        using var host = new CoreTestHost();
        var webhooks = new MemoryRepository<UiWebhook>();
        webhooks.Rows.AddRange(new[]
        {
            new UiWebhook { Id = 1, TenantId = 1, Url = "https://all.example/", Enabled = true, SubscribeToAllEvents = true, Secret = "s1" },
            new UiWebhook { Id = 2, TenantId = 1, Url = "https://jobs.example/", Enabled = true, AllowInsecureSsl = true, Events = { new UiWebhookEvent { EventType = "job.started" } } },
            new UiWebhook { Id = 3, TenantId = 1, Url = "https://off.example/", Enabled = false, SubscribeToAllEvents = true },
        });
        var store = new DefaultEventSubscribersStore(webhooks, host.Resolve<IUnitOfWorkManager>(), new WebhookCache(host.Resolve<ICacheManager>()));

        var started = (await store.GetSubscribersAsync(1, "job.started", null)).ToList();
        Assert.Equal(new[] { "1", "2" }, started.Select(s => s.Id));
        Assert.Equal(new Uri("https://jobs.example/"), started[1].Url);
        Assert.Equal(new[] { "1" }, (await store.GetSubscribersAsync(1, "queue.created", null)).Select(s => s.Id));

        webhooks.Rows.Add(new UiWebhook { Id = 4, TenantId = 1, Url = "https://late.example/", Enabled = true, SubscribeToAllEvents = true });
        Assert.Equal(new[] { "1", "2" }, (await store.GetSubscribersAsync(1, "job.started", null)).Select(s => s.Id));
    }
}
