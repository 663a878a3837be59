using Abp;
using Abp.Modules;

namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// The core module that the orchestrator's feature modules depend on, so the kernel is
    /// initialized before them.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public class UiPathCoreModule : AbpModule
    {
    }
}
