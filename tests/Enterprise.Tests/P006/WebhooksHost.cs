using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Modules;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Webhooks;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;
using UiPath.Orchestrator.Webhooks.Interception;

namespace Enterprise.Tests.P006
{
    [WebhookEvent("order.created", "Orders.Enabled")]
    public class OrderCreatedEventDto : WebhookEventDto
    {
        public string Number { get; set; }

        public override long? EventSourceId => 42;
    }

    public class RushOrderCreatedEventDto : OrderCreatedEventDto
    {
    }

    [WebhookEvent("order")]
    public class OrderShippedEventDto : WebhookEventDto
    {
    }

    public class DraftOrderInterceptor : IWebhookEventInterceptor<OrderCreatedEventDto>
    {
        public Task OnExecutionAsync(OrderCreatedEventDto payload, WebhookEventFilterContext context)
        {
            context.Cancel = payload.Number.StartsWith("draft");
            return Task.CompletedTask;
        }
    }

    /// <summary>What the host program registers: subscribers, ledger, feature options, request records.</summary>
    public class HostServices : IEventSubscribersStore, IEventsLedgerProvider, IWebhookRequestStore
    {
        public Action<UiPathWebhooksConfig> Configure { get; set; }
        public bool RunBackgroundWorkers { get; set; } = true;
        public FeatureOptions Features { get; } = new FeatureOptions();
        public Dictionary<string, IWebhook[]> Subscribers { get; } = new();
        public ConcurrentQueue<(int TenantId, string Type, long? SourceId)> Lookups { get; } = new();
        public ConcurrentQueue<LedgerBaseEvent> Ledger { get; } = new();
        public ConcurrentQueue<WebhookRequest> Requests { get; } = new();

        public Task<IEnumerable<IWebhook>> GetSubscribersAsync(int tenantId, string eventType, long? eventSourceId)
        {
            Lookups.Enqueue((tenantId, eventType, eventSourceId));
            return Task.FromResult<IEnumerable<IWebhook>>(Subscribers.TryGetValue(eventType, out var hooks) ? hooks : Array.Empty<IWebhook>());
        }

        public Task AddEventToLedgerAsync(LedgerBaseEvent ledgerEvent)
        {
            Ledger.Enqueue(ledgerEvent);
            return Task.CompletedTask;
        }

        public Task AppendAsync(WebhookRequest request)
        {
            Requests.Enqueue(request);
            return Task.CompletedTask;
        }
    }

    [DependsOn(typeof(UiPathWebhooksModule))]
    public class WebhooksHostModule : AbpModule
    {
        public override void PreInitialize()
        {
            var host = IocManager.Resolve<HostServices>();
            Configuration.MultiTenancy.IsEnabled = true;
            Configuration.BackgroundJobs.IsJobExecutionEnabled = host.RunBackgroundWorkers;
            var webhooks = Configuration.Modules.Webhooks();
            webhooks.Enabled = true;
            webhooks.ScanAssemblyEvents(typeof(WebhooksHostModule).Assembly, t => t.Namespace == typeof(WebhooksHostModule).Namespace);
            webhooks.Event<OrderCreatedEventDto>("order.created", e => e.Intercept<DraftOrderInterceptor>());
            host.Configure?.Invoke(webhooks);
        }

        public override void Initialize()
        {
            var host = IocManager.Resolve<HostServices>();
            IocManager.IocContainer.Register(
                Component.For<IEventSubscribersStore, IEventsLedgerProvider, IWebhookRequestStore>().Instance(host).Named("host-services"),
                Component.For<IOptions<FeatureOptions>>().Instance(Options.Create(host.Features)));
        }
    }

    /// <summary>Starts the webhooks module as a host program does; disposing shuts it down.</summary>
    public sealed class WebhooksHost : IDisposable
    {
        private readonly AbpBootstrapper _bootstrapper;

        public WebhooksHost(HostServices services)
        {
            Services = services;
            _bootstrapper = AbpBootstrapper.Create<WebhooksHostModule>(o => o.IocManager = new IocManager());
            _bootstrapper.IocManager.IocContainer.Register(
                Component.For<HostServices>().Instance(services),
                Component.For<ILogger>().Instance(NullLogger.Instance));
            _bootstrapper.Initialize();
        }

        public HostServices Services { get; }

        public T Resolve<T>() => _bootstrapper.IocManager.Resolve<T>();

        public void Dispose() => _bootstrapper.Dispose();
    }

    /// <summary>An HTTP endpoint on 127.0.0.1 that records what it receives and answers with the given statuses.</summary>
    public sealed class WebhookReceiver : IDisposable
    {
        private readonly HttpListener _listener;
        private readonly Queue<int> _statuses;
        private readonly BlockingCollection<(WebHeaderCollection Headers, string Body)> _received = new();

        public WebhookReceiver(params int[] statuses)
        {
            _statuses = new Queue<int>(statuses);
            _listener = LoopbackPort.Http(out var url, "hook/");
            Url = url;
            _ = Task.Run(ServeAsync);
        }

        public string Url { get; }

        public int Count => _received.Count;

        public (WebHeaderCollection Headers, string Body) Next(int timeoutMs = 5000) =>
            _received.TryTake(out var request, timeoutMs) ? request : throw new TimeoutException("no webhook request arrived");

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                    _received.Add(((WebHeaderCollection)context.Request.Headers, await reader.ReadToEndAsync()));
                lock (_statuses)
                    context.Response.StatusCode = _statuses.Count > 1 ? _statuses.Dequeue() : _statuses.DefaultIfEmpty(200).First();
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
