using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.BackgroundJobs;
using UiPath.Orchestrator.TenantMigrations.Services;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Importer;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.TenantMigrations;

/// <summary>
/// Behind <see cref="TenantMigrationsOptions.ModuleEnabled"/>: registers the tenant move's
/// background task handlers (export, import, storage move), the import mappings store, the writer
/// factory, the request validator and the callback client. The host registers the options, the
/// database context provider, the units of work, the storage manager, the HTTP client factory and
/// the background task service.
/// </summary>
[DependsOn(typeof(UiPathCoreModule))]
public class TenantMigrationsModule : UiAbpModule
{
    public override void Initialize()
    {
        if (!IocManager.Options<TenantMigrationsOptions>().ModuleEnabled)
        {
            return;
        }

        var assembly = typeof(TenantMigrationsModule).GetAssembly();
        IocManager.IocContainer.Register(
            Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<IBackgroundTaskHandler>().Unless(t => t.IsAbstract).WithServiceSelf().LifestyleTransient(),
            Component.For<IImportResiliency>().ImplementedBy<ImportResiliency>().LifestyleTransient(),
            Component.For<IStorageWriterFactory>().ImplementedBy<CustomWriterFactory>().LifestyleSingleton(),
            Component.For<ITenantMigrationValidator>().ImplementedBy<TenantMigrationValidator>().LifestyleSingleton(),
            Component.For<IGlobalWorkflowServiceClient>().ImplementedBy<GlobalWorkflowServiceClient>().LifestyleSingleton());
    }
}
