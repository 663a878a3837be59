using Abp;
using Abp.Dependency;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Monitoring.Realtime.Configuration;
using Xunit;

namespace Enterprise.Tests.P138
{
    public class MonitoringConfigTests
    {
        public class ReadingModule : AbpModule
        {
            public static RealtimeMonitoringConfig First;
            public static RealtimeMonitoringConfig Second;

            public override void PreInitialize()
            {
                First = Configuration.Modules.RealtimeMonitoring();
                Second = Configuration.Modules.RealtimeMonitoring();
            }
        }

        [Fact]
        public void Module_configuration_hands_out_the_registered_realtime_monitoring_config()
        {
            var config = new RealtimeMonitoringConfig();
            var iocManager = new IocManager();
            iocManager.IocContainer.Register(Component.For<RealtimeMonitoringConfig>().Instance(config));

            using (var bootstrapper = AbpBootstrapper.Create<ReadingModule>(o => o.IocManager = iocManager))
            {
                bootstrapper.Initialize();
            }

            Assert.Same(config, ReadingModule.First);
            Assert.Same(config, ReadingModule.Second);
        }
    }
}
