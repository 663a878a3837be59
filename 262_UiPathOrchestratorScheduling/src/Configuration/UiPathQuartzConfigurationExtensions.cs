/*
 * Lets module startup code fetch the registered scheduler configuration, including the system
 * scheduler, from the ABP configuration store.
 */
using Abp.Configuration.Startup;

namespace UiPath.Orchestrator.Scheduling.Configuration
{
    public static class UiPathQuartzConfigurationExtensions
    {
        public static IUiPathAbpQuartzConfiguration AbpQuartz(this IModuleConfigurations configurations)
        {
            return configurations.AbpConfiguration.Get<IUiPathAbpQuartzConfiguration>();
        }
    }
}
