using Abp;
using Abp.Modules;
using Abp.Reflection.Extensions;
using UiPath.Orchestrator.Core.Alerts;

namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// The orchestrator core's module: tenants on, the alerts' notification definitions, and the
    /// core's services registered by the framework's conventions.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public class UiPathCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.MultiTenancy.IsEnabled = true;
            Configuration.Notifications.Providers.Add<UiAlertProvider>();
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(UiPathCoreModule).GetAssembly());
        }
    }
}
