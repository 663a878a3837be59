using Abp.Modules;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// Base of the orchestrator's own modules.
    /// </summary>
    public abstract class UiAbpModule : AbpModule
    {
        /// <summary>
        /// The host's configuration settings, set by the container when the module is created.
        /// </summary>
        public ISettingsProvider SettingsProvider { get; set; }
    }
}
