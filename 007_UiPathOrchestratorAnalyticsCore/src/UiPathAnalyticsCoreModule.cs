using System.Reflection;
using Abp.Modules;

namespace UiPath.Orchestrator.Analytics.Core
{
    /// <summary>
    /// Registers the analytics services, table sources and jobs of this assembly by convention.
    /// </summary>
    public class UiPathAnalyticsCoreModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());
        }
    }
}
