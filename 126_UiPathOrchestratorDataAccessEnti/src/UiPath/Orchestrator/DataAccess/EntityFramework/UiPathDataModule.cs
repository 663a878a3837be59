using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.EntityFramework;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories;

namespace UiPath.Orchestrator.DataAccess.EntityFramework
{
    /// <summary>
    /// The orchestrator's data layer: its context over the "Default" connection string of the
    /// host's configuration, opened by the units of work, and the repositories of its entities
    /// (the generic ones by key type; the specific ones, being repositories, by the conventions).
    /// </summary>
    [DependsOn(typeof(AbpEntityFrameworkModule), typeof(UiPathCoreModule))]
    public class UiPathDataModule : UiAbpModule
    {
        public override void PreInitialize()
        {
            var connectionString = SettingsProvider?.GetConnectionString("Default");
            if (!string.IsNullOrEmpty(connectionString))
            {
                Configuration.DefaultNameOrConnectionString = connectionString;
            }

            // The framework's tenant store is the core's tenant cache over the stored tenants;
            // registered before the framework's own (at its initialization).
            IocManager.IocContainer.Register(Component.For<Abp.MultiTenancy.ITenantStore>()
                .ImplementedBy<Core.Caching.UiTenantCache>().Named("UiPath.Orchestrator.DataAccess.TenantStore").LifestyleTransient());
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(UiPathDataModule).GetAssembly());
            IocManager.Register<UiPathDbContext>(DependencyLifeStyle.Transient);
            IocManager.IocContainer.Register(
                Component.For(typeof(IRepository<>)).ImplementedBy(typeof(UiPathIntRepository<>)).LifestyleTransient(),
                Component.For(typeof(IRepository<,>), typeof(IUiPathRepositoryBase<,>), typeof(IUiPathRepository<,>))
                    .ImplementedBy(typeof(UiPathRepository<,>)).LifestyleTransient(),
                Component.For(typeof(IUiPathRepository<>)).ImplementedBy(typeof(UiPathRepository<>)).LifestyleTransient());
        }
    }
}
