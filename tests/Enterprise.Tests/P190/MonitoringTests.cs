using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Castle.Core.Logging;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Monitoring;
using UiPath.Orchestrator.Monitoring.Configuration;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders;
using Xunit;

namespace Enterprise.Tests.P190
{
    public class MonitoringTests
    {
        private sealed class Forwarder : ILedgerSubscriberForwarder
        {
            public Exception StartFailure { get; set; }
            public List<string> Calls { get; } = new();

            public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
            {
                Calls.Add("start");
                return StartFailure == null ? Task.FromResult(default(LedgerTaskStatus)) : Task.FromException<LedgerTaskStatus>(StartFailure);
            }

            public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
            {
                Calls.Add("stop");
                return Task.FromResult(default(LedgerTaskStatus));
            }
        }

        [Fact]
        public async Task The_worker_starts_and_stops_the_forwarder_with_the_host()
        {
            var forwarder = new Forwarder();
            var worker = new MonitoringJobsForwarderBackgroundWorker(forwarder, NullLogger.Instance);

            await worker.StartAsync(CancellationToken.None);
            await worker.StopAsync(CancellationToken.None);

            Assert.Equal(new[] { "start", "stop" }, forwarder.Calls);
        }

        [Fact]
        public async Task A_forwarder_that_cannot_start_is_logged_and_fails_the_host_start()
        {
            var log = new MemoryStream();
            var worker = new MonitoringJobsForwarderBackgroundWorker(
                new Forwarder { StartFailure = new InvalidOperationException("ledger down") },
                new StreamLogger("monitoring", log));

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => worker.StartAsync(CancellationToken.None));

            Assert.Equal("ledger down", error.Message);
            Assert.Contains("Unable to start the monitoring jobs forwarder worker.", Encoding.UTF8.GetString(log.ToArray()));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("false", false)]
        [InlineData("True", true)]
        public void The_module_switch_is_read_from_settings_into_the_config_every_module_sees(string setting, bool enabled)
        {
            var values = new Dictionary<string, string>();
            if (setting != null)
            {
                values["appSettings:Monitoring.ModuleEnabled"] = setting;
            }
            var settings = new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(values).Build());
            using var bootstrapper = AbpBootstrapper.Create<AbpKernelModule>(o => o.IocManager = new IocManager());
            bootstrapper.IocManager.Register<MonitoringConfig>();
            bootstrapper.Initialize();
            var modules = bootstrapper.IocManager.Resolve<IAbpStartupConfiguration>().Modules;

            MonitoringConfigLoader.Configure(modules.Monitoring(), settings);

            Assert.Same(bootstrapper.IocManager.Resolve<MonitoringConfig>(), modules.Monitoring());
            Assert.Equal(enabled, modules.Monitoring().Enabled);
        }
    }
}
