/*
 * Once the core analytics module is loaded, adds the analytics feature provider during
 * pre-initialization and registers this assembly's components by convention.
 */
namespace UiPath.Orchestrator.Analytics
{
    using System.Reflection;

    using UiPath.Orchestrator.Analytics.Core;

    using Abp.Modules;

    [DependsOn(typeof(UiPathAnalyticsCoreModule))]
    public class UiPathAnalyticsWebModule : AbpModule
    {
        public override void PreInitialize() => this.Configuration.Features.Providers.Add<AnalyticsFeatureProvider>();

        public override void Initialize()
        {
            this.IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
        }
    }
}
