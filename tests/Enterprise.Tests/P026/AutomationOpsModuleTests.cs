
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Events.Bus;
using Abp.Modules;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.AutomationOps.Governance;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Platform.Telemetry.Abstractions;
using Xunit;
using AutomationOpsCore = UiPath.Orchestrator.AutomationOps.Core;
using Core = UiPath.Orchestrator.Core;
using IGovernanceCache = UiPath.Orchestrator.Core.Interfaces.IGovernanceCache;
using ServiceBus = UiPath.Orchestrator.ServiceBus.Core;
using OrchestratorTelemetry = UiPath.Orchestrator.Telemetry.Abstractions;

namespace Enterprise.Tests.P026
{
    /// <summary>What the host program registers: feature switches, settings, HTTP clients, telemetry, the governance cache.</summary>
    public class AutomationOpsHostServices : OrchestratorTelemetry.ITelemetryProvider, IHttpClientFactory
    {
        public Core.FeatureFlags.FeatureOptions Features { get; } = new();
        public Func<IGovernanceClient, IGovernanceCache> Cache { get; set; } = client => new Core.Caching.GovernanceCache(client);
        public Queue<bool> GovernanceAnswers { get; } = new();
        public List<string> GovernanceRequests { get; } = new();
        public List<(string Name, IDictionary<string, string> Properties)> Events { get; } = new();

        public HttpClient CreateClient(string name) => new(new AnswerHandler(this));

        public void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) => Events.Add((eventName, properties));
        public void TrackOperation(OperationOptions operationOptions, Action operation) => operation();
        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation) => operation();
        public Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation) => operation();
        public void TrackMetric(string name, double value, IDictionary<string, string> properties = null) { }
        public void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) { }

        private sealed class AnswerHandler : HttpMessageHandler
        {
            private readonly AutomationOpsHostServices _host;

            public AnswerHandler(AutomationOpsHostServices host) => _host = host;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                _host.GovernanceRequests.Add(request.RequestUri.ToString());
                var body = $"{{\"isGovernanceEnabled\":{(_host.GovernanceAnswers.Dequeue() ? "true" : "false")}}}";
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
            }
        }
    }

    [DependsOn(typeof(AutomationOpsCore.AutomationOpsModule))]
    public class AutomationOpsHostModule : AbpModule
    {
        public override void PreInitialize()
        {
            var host = IocManager.Resolve<AutomationOpsHostServices>();
            IocManager.IocContainer.Register(
                Component.For<IOptions<Core.FeatureFlags.FeatureOptions>>().Instance(Options.Create(host.Features)),
                Component.For<IOptions<ServiceBus.ServiceBusConfiguration>>().Instance(Options.Create(new ServiceBus.ServiceBusConfiguration())),
                Component.For<IOptions<AutomationOpsCore.AutomationOpsServiceBusConfiguration>>().Instance(Options.Create(new AutomationOpsCore.AutomationOpsServiceBusConfiguration { TopicName = "governance", SubscriptionName = "orchestrator" })),
                Component.For<IOptions<AutomationOpsGovernanceConfiguration>>().Instance(Options.Create(new AutomationOpsGovernanceConfiguration { AutomationOpsGovernanceAddressTemplate = "http://governance.test/{ACCOUNT-PLACEHOLDER}" })),
                Component.For<IHttpClientFactory, OrchestratorTelemetry.ITelemetryProvider>().Instance(host).Named("automation-ops-host"),
                Component.For<IGovernanceCache>().UsingFactoryMethod(k => host.Cache(k.Resolve<IGovernanceClient>())).LifestyleSingleton());
        }
    }

    public class AutomationOpsModuleTests
    {
        private static AbpBootstrapper Start(AutomationOpsHostServices host)
        {
            var bootstrapper = AbpBootstrapper.Create<AutomationOpsHostModule>(o => o.IocManager = new IocManager());
            bootstrapper.IocManager.IocContainer.Register(
                Component.For<AutomationOpsHostServices>().Instance(host),
                Component.For<ILogger>().Instance(NullLogger.Instance));
            bootstrapper.Initialize();
            return bootstrapper;
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Each_feature_switch_registers_its_clients_and_the_listener_is_added_either_way(bool governance, bool pipelines)
        {
            var host = new AutomationOpsHostServices();
            host.Features.AutomationOpsGovernanceModuleEnabled = governance;
            host.Features.AutomationOpsPipelinesModuleEnabled = pipelines;

            using var bootstrapper = Start(host);
            var ioc = bootstrapper.IocManager;

            Assert.Equal(governance, ioc.IsRegistered<IGovernanceClient>());
            Assert.Equal(governance, ioc.IsRegistered<ServiceBus.IServiceBusEventHandler<AutomationOpsCore.AutomationOpsGovernanceChangeEvent>>());
            Assert.Equal(pipelines, ioc.IsRegistered<IPipelinesClient>());
            if (governance)
            {
                Assert.IsType<AutomationOpsGovernanceClient>(ioc.Resolve<IGovernanceClient>());
                Assert.Same(
                    ioc.Resolve<ServiceBus.IServiceBusEventHandler<AutomationOpsCore.AutomationOpsGovernanceChangeEvent>>(),
                    ioc.Resolve<ServiceBus.IServiceBusEventHandler<AutomationOpsCore.AutomationOpsGovernanceChangeEvent>>());
            }
        }

        [Fact]
        public async Task A_governance_change_message_drops_the_cached_answer_tracks_the_end_and_notifies_the_account()
        {
            var host = new AutomationOpsHostServices();
            host.Features.AutomationOpsGovernanceModuleEnabled = true;
            host.GovernanceAnswers.Enqueue(true);
            host.GovernanceAnswers.Enqueue(false);
            using var bootstrapper = Start(host);
            var ioc = bootstrapper.IocManager;
            var notified = new List<string>();
            ioc.Resolve<IEventBus>().Register<Core.Events.GovernanceChangedEventData>(e => notified.Add(e.AccountId));
            var cache = ioc.Resolve<IGovernanceCache>();
            var workers = (ServiceBus.ServiceBusWorkerManager)ioc.Resolve<ServiceBus.IServiceBusWorkerManager>();

            Assert.True(await cache.IsEnabledAsync("acme", "studio"));
            Assert.True(await cache.IsEnabledAsync("acme", "studio"));
            await workers.HandleMessageAsync<AutomationOpsCore.AutomationOpsGovernanceChangeEvent>(
                new AutomationOpsCore.AutomationOpsServiceBusConfiguration().ToServiceBusListenerConfig(),
                "{\"partitionId\":\"acme\",\"productName\":\"studio\",\"isGovernanceEnabled\":\"False\"}",
                CancellationToken.None);

            Assert.False(await cache.IsEnabledAsync("acme", "studio"));
            Assert.Equal(2, host.GovernanceRequests.Count);
            Assert.Equal("http://governance.test/acme/api/product/studio/status", host.GovernanceRequests[0]);
            var (name, properties) = Assert.Single(host.Events);
            Assert.Equal(AutomationOpsCore.AutomationOpsGovernanceChangedEventHandler.HandledAutomationOpsGovernanceChangeEndEvent, name);
            Assert.Equal(new Dictionary<string, string> { ["organizationId"] = "acme", ["productName"] = "studio", ["enabled"] = "False" }, properties);
            Assert.Equal(new[] { "acme" }, notified);
        }

        private sealed class FailingCache : IGovernanceCache
        {
            public Task<bool> IsEnabledAsync(string accountId, string productName, CancellationToken ctx = default) => Task.FromResult(false);
            public Task InvalidateAsync(string accountId, string productName) => throw new InvalidOperationException("cache down");
        }

        [Fact]
        public async Task A_failed_invalidation_is_thrown_back_to_the_listener_with_nothing_tracked_or_notified()
        {
            var host = new AutomationOpsHostServices { Cache = _ => new FailingCache() };
            host.Features.AutomationOpsGovernanceModuleEnabled = true;
            using var bootstrapper = Start(host);
            var ioc = bootstrapper.IocManager;
            var notified = 0;
            ioc.Resolve<IEventBus>().Register<Core.Events.GovernanceChangedEventData>(_ => notified++);
            var workers = (ServiceBus.ServiceBusWorkerManager)ioc.Resolve<ServiceBus.IServiceBusWorkerManager>();

            await Assert.ThrowsAsync<InvalidOperationException>(() => workers.HandleMessageAsync<AutomationOpsCore.AutomationOpsGovernanceChangeEvent>(
                new ServiceBus.ServiceBusListenerConfig(), "{\"partitionId\":\"acme\",\"productName\":\"studio\"}", CancellationToken.None));

            Assert.Empty(host.Events);
            Assert.Equal(0, notified);
        }
    }
}
