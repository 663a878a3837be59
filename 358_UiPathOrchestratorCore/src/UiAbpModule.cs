using Abp.Modules;

namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// Base of the orchestrator's own modules.
    /// </summary>
    public abstract class UiAbpModule : AbpModule
    {
    }
}
