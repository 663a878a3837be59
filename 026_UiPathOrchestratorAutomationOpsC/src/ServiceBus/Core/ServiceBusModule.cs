using Abp.Dependency;
using Abp.Modules;

namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// Registers the worker manager that modules add their listeners to, in their PostInitialize.
    /// </summary>
    public class ServiceBusModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.RegisterIfNot<IServiceBusWorkerManager, ServiceBusWorkerManager>(DependencyLifeStyle.Singleton);
        }
    }
}
