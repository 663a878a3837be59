using System.Reflection;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using UiPath.Orchestrator.Analytics.Core.Settings;

namespace UiPath.Orchestrator.Analytics.Core
{
    /// <summary>
    /// Defines the settings that the analytics services read, and registers the analytics services,
    /// table sources and jobs of this assembly by convention.
    /// They take some of their dependencies as Lazy&lt;T&gt;, so the container is given the lazy
    /// loader unless the host already gave it one.
    /// </summary>
    public class UiPathAnalyticsCoreModule : AbpModule
    {
        public override void PreInitialize() => Configuration.Settings.Providers.Add<AnalyticsSettingProvider>();

        public override void Initialize()
        {
            if (!IocManager.IsRegistered<ILazyComponentLoader>())
            {
                IocManager.IocContainer.Register(Component.For<ILazyComponentLoader>().ImplementedBy<LazyOfTComponentLoader>());
            }

            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
        }
    }
}
