using System;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using Abp.EntityFramework.Repositories;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Analytics.Core;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework.Repositories;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core;

namespace UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework
{
    /// <summary>
    /// The analytics data layer: its context over the "Insights" connection string of the host's
    /// configuration, opened by the units of work, the repositories of its entities and its reads
    /// of processes, queues and settings.
    /// </summary>
    [DependsOn(typeof(AbpEntityFrameworkModule), typeof(UiPathAnalyticsCoreModule))]
    public class UiPathAnalyticsDataModule : UiAbpModule
    {
        public override void PreInitialize()
        {
            Configuration.ReplaceService<IConnectionStringResolver, AnalyticsConnectionStringResolver>(DependencyLifeStyle.Transient);
        }

        public override void Initialize()
        {
            IocManager.Register<UiPathAnalyticsDbContext>(DependencyLifeStyle.Transient);
            IocManager.IocContainer.Register(Component.For(typeof(IUiPathAnalyticsRepository<>)).ImplementedBy(typeof(UiPathAnalyticsRepository<>)).LifestyleTransient());
            IocManager.Register<IAnalyticsProcessNameRepository, AnalyticsProcessNameRepository>(DependencyLifeStyle.Transient);
            IocManager.Register<IAnalyticsQueueNameRepository, AnalyticsQueueNameRepository>(DependencyLifeStyle.Transient);
            IocManager.Register<IAnalyticsSettingsRepository, AnalyticsSettingsRepository>(DependencyLifeStyle.Transient);
        }
    }

    /// <summary>
    /// The analytics context's connection is the "Insights" one; the other contexts keep theirs.
    /// </summary>
    public class AnalyticsConnectionStringResolver : DefaultConnectionStringResolver
    {
        private readonly ISettingsProvider _settingsProvider;

        public AnalyticsConnectionStringResolver(IAbpStartupConfiguration configuration, ISettingsProvider settingsProvider)
            : base(configuration)
        {
            _settingsProvider = settingsProvider;
        }

        public override string GetNameOrConnectionString(ConnectionStringResolveArgs args)
            => args["DbContextType"] as Type == typeof(UiPathAnalyticsDbContext)
                ? _settingsProvider.GetConnectionString("Insights")
                : base.GetNameOrConnectionString(args);
    }

    public class UiPathAnalyticsRepository<TEntity> : EfRepositoryBase<UiPathAnalyticsDbContext, TEntity, long>, IUiPathAnalyticsRepository<TEntity>
        where TEntity : class, IEntity<long>
    {
        public UiPathAnalyticsRepository(IDbContextProvider<UiPathAnalyticsDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
