using Abp.AutoMapper;
using Abp.Modules;

namespace UiPath.Orchestrator.Application
{
    /// <summary>
    /// The application layer's module; modules that add services or mappings depend on it, and
    /// through it on the object-mapping module that builds the mapper from their configurators.
    /// </summary>
    [DependsOn(typeof(AbpAutoMapperModule))]
    public class UiPathApplicationModule : AbpModule
    {
    }
}
