using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Commit;
using UiPath.Orchestrator.AutomationSolutions.Resources.Triggers;
using UiPath.Orchestrator.AutomationSolutions.Services.ExportHandlers;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Retention;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.AutomationSolutions;

/// <summary>
/// Registers the solutions' services by convention (archive extractor, solutions client and its
/// factory, queue export handler), the install and uninstall background task handlers, the export
/// handler factory over every export handler, and the triggers commit handler. The host registers
/// the application services (queue definitions, folders, process schedules), the mapper with
/// <see cref="AutomationSolutionsMapping"/>, the HTTP client factory and the options.
/// </summary>
[DependsOn(typeof(UiPathCoreModule), typeof(UiPathRetentionModule))]
public class AutomationSolutionsModule : UiAbpModule
{
    public override void Initialize()
    {
        var assembly = typeof(AutomationSolutionsModule).GetAssembly();
        IocManager.RegisterAssemblyByConvention(assembly);
        IocManager.IocContainer.Register(
            Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<IBackgroundTaskHandler>().WithServiceSelf().LifestyleTransient(),
            Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<IResourceExportHandler>().WithServiceBase()
                .Configure(c => c.Named("ExportHandler:" + c.Implementation.FullName)).LifestyleTransient(),
            Component.For<IExportHandlerFactory>().UsingFactoryMethod(k => new ExportHandlerFactory(k.ResolveAll<IResourceExportHandler>())).LifestyleTransient(),
            Component.For<IResourcesCommitHandler>().ImplementedBy<TriggersCommitHandler>().LifestyleTransient());
    }
}
