/*
 * Builds the dependency container for the web service repair process by filling one
 * IServiceLocator. It first hands the locator to the assembly-generation registry. It then maps
 * the IPC server and response services, the file-system, timer and process wrappers, the project
 * repository, logging and the repair service. Next it adds the shared IPC server, Entities and JIT
 * compiler registries, plus the shell and repair services layered on them. Finally the locator
 * registers itself as IServiceResolver.
 */
using System.IO.Abstractions;
using UiPath.Project;
using UiPath.Studio.App.Processes;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Entities;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.Studio.Ipc.Shared.Wrappers;
using UiPath.Studio.JitAssemblyCompiler;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.JitAssemblyCompiler.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.AssemblyGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.GeneratedAssemblies;
using UiPath.Studio.Plugin.Workflow.Contracts.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Contracts.JitCustomTypes;
using UiPath.Studio.ProjectPackager.Packager.Services;
using UiPath.Studio.WebServiceRepair.Services;
using UiPath.Studio.WebServiceRepair.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.FileSystem;
using UiPath.Studio.Workflow.Shared.GeneratedAssemblies;
using UiPath.Studio.Workflow.Shared.Logging;
using UiPath.Studio.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;

namespace UiPath.Studio.WebServiceRepair.Configuration
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            // The assembly-generation library registers its own mappings into this locator, and
            // they are added before any mapping in this method.
            UiPath.WebService.AssemblyGeneration.ServiceRegistry.Register(serviceLocator);

            // The IPC service, server and response service all use PerResolve; the server is
            // exposed only through the generic IIpcServer interface.
            serviceLocator.RegisterType<IWebServiceRepairIpcService, WebServiceRepairIpcService>(RegistrationType.PerResolve);
            serviceLocator.RegisterType<IIpcServer, WebServiceRepairIpcServer>(RegistrationType.PerResolve);
            serviceLocator.RegisterType<IWebServiceRepairIpcResponseService, WebServiceRepairIpcResponseService>(RegistrationType.PerResolve);

            serviceLocator.RegisterType<IFileSystem, System.IO.Abstractions.FileSystem>(RegistrationType.Factory);
            // Registrations that pass no RegistrationType fall back to the locator's default; the
            // other calls pass Factory or PerResolve explicitly.
            serviceLocator.RegisterType<ITimer, TimerWrapper>();
            serviceLocator.RegisterType<IProcessService, ProcessService>();
            serviceLocator.RegisterType<IProcess, ProcessWrapper>(RegistrationType.PerResolve);
            // Only the HandshakeArgs closed generic is mapped, so other ICoreIpcMessage argument
            // types get no registration here.
            serviceLocator.RegisterType<ICoreIpcMessage<HandshakeArgs>, CoreIpcMessageWrapper<HandshakeArgs>>(RegistrationType.PerResolve);

            serviceLocator.RegisterType<IWorkflowProjectRepository, WorkflowProjectRepository>();
            serviceLocator.RegisterType<IOutputLoggerService, RedirectingOutputLoggerService>(RegistrationType.Factory);

            serviceLocator.RegisterType<IWebServiceRepairService, WebServiceRepairService>();
            // The web service file system and, further down, the extended file system wrapper both
            // map to NoOp-named types, while WebServiceFileManager is a separate Factory
            // registration.
            serviceLocator.RegisterType<IWebServiceFileSystem, NoOpWebServiceFileSystem>(RegistrationType.PerResolve);
            serviceLocator.RegisterType<IWebServiceFileManager, WebServiceFileManager>(RegistrationType.Factory);
            serviceLocator.RegisterType<IAppDomain, AppDomainWrapper>(RegistrationType.Factory);
            serviceLocator.RegisterType<IAssemblyMethods, AssemblyMethods>(RegistrationType.Factory);
            // DetachedProjectModel is registered as its own concrete type, not behind an
            // interface.
            serviceLocator.RegisterType<DetachedProjectModel>(RegistrationType.PerResolve);
            
            // The shared IPC registry contributes its server-side services on top of the
            // repair-specific IPC types registered above.
            Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);

            Entities.ServiceRegistry.Register(serviceLocator);
            // The general Entities registrations come first, then the project-level ones.
            Entities.ServiceRegistry.RegisterProjectServices(serviceLocator);

            JitAssemblyCompiler.ServiceRegistry.Register(serviceLocator);
            // The JIT compiler registry runs first, then project reloading and the shell,
            // global-variable and generated-assembly services are mapped directly.
            serviceLocator.RegisterType<IProjectReloader, NoOpProjectReloader>();
            serviceLocator.RegisterType<IJitAssemblyShellService, JitAssemblyShellService>();
            serviceLocator.RegisterType<IGlobalVariablesShellService, GlobalVariablesShellService>();
            serviceLocator.RegisterType<IGeneratedAssembliesShellService, GeneratedAssembliesShellService>();
            serviceLocator.RegisterType<IGeneratedAssembliesRepairService, GeneratedAssembliesRepairService>();
            serviceLocator.RegisterType<IEntitiesInstallerProjectService, EntitiesInstallerProjectService>();
            serviceLocator.RegisterType<IExtendedFileSystemWrapper, NoOpExtendedFileSystemWrapper>();

            // Anything that takes an IServiceResolver gets this same locator, so it resolves
            // further dependencies from these registrations.
            serviceLocator.RegisterInstance<IServiceResolver>(serviceLocator);
        }
    }
}
