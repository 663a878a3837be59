using System.IO.Abstractions;
using UiPath.Project;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.App.Processes;
using UiPath.Studio.App.Project;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.Studio.Ipc.Shared.Wrappers;
using UiPath.Studio.JitAssemblyCompiler.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.Services;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Serializer;
using UiPath.Studio.ProjectCleanup;
using UiPath.Studio.Workflow.Shared.Logging;
using UiPath.Studio.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Shared;
using UiPath.Workflow.Operations.Serializer.Services;
using IWebServiceFileSystem = UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator.IWebServiceFileSystem;
using IExpressionCompiler = UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces.IExpressionCompiler;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator, ExpressionLanguage expressionLanguage)
        {
            UiPath.WebService.AssemblyGeneration.ServiceRegistry.Register(serviceLocator);
            
            serviceLocator.RegisterType<IAssemblyResolver, AssemblyResolver>();

            // The service and server are transient, so each resolve builds new instances.
            serviceLocator.RegisterType<IProjectCleanupHostIpcService, ProjectCleanupHostIpcService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IIpcServer, ProjectCleanupHostIpcServer>(RegistrationType.Transient);
            serviceLocator.RegisterType<IProjectCleanupHostIpcResponseService, ProjectCleanupHostIpcResponseService>(RegistrationType.Transient);
            
            // One file system instance is shared by every consumer in the host.
            serviceLocator.RegisterType<IFileSystem, FileSystem>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ITimer, TimerWrapper>();
            
            serviceLocator.RegisterType<IProcessService, ProcessService>();
            serviceLocator.RegisterType<IProcess, ProcessWrapper>(RegistrationType.Transient);
            
            // A transient wrapper is built for each handshake message.
            serviceLocator.RegisterType<ICoreIpcMessage<HandshakeArgs>, CoreIpcMessageWrapper<HandshakeArgs>>(RegistrationType.Transient);

            serviceLocator.RegisterType<IWorkflowProjectRepository, WorkflowProjectRepository>();

            serviceLocator.RegisterType<IOutputLoggerService, RedirectingOutputLoggerService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IAppDomain, AppDomainWrapper>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IAssemblyMethods, AssemblyMethods>(RegistrationType.Singleton);

            // The host manages no web-service files, so this slot gets the stub.
            serviceLocator.RegisterType<IWebServiceFileSystem, NoOpWebServiceFileSystem>();

            // The detached project model lets project services work without a studio session.
            UiPath.Studio.Workflow.Shared.Project.ProjectTypes.ServiceRegistry.RegisterDetachedProjectModel(serviceLocator);
            UiPath.Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);
            serviceLocator.RegisterType<IInvalidXamlNodesFinder, InvalidXamlNodesFinder>();
            serviceLocator.RegisterType<IWorkflowXamlWriter, WorkflowXamlSerializer>(RegistrationType.Transient);
            serviceLocator.RegisterType<IWorkflowXamlReader, WorkflowXamlSerializer>(RegistrationType.Transient);
            // Only VisualBasic selects the VB compiler; any other value, including an unset
            // option, gets the C# compiler.
            if (expressionLanguage == ExpressionLanguage.VisualBasic)
            {
                serviceLocator.RegisterType<IExpressionCompiler, VisualBasicExpressionCompiler>();
            }
            else
            {
                serviceLocator.RegisterType<IExpressionCompiler, CSharpExpressionCompiler>();
            }
            serviceLocator.RegisterType<IWorkflowReferencesAnalyzer, UnusedPackagesResolver>();
            serviceLocator.RegisterType<IProjectWrapper, NoOpProjectWrapper>(RegistrationType.Transient);

            serviceLocator.RegisterType<IDataBaseIpcFactory, DataBaseIpcFactory>(RegistrationType.Transient);
            // A single adapter instance serves as both the database adapter and the query service.
            serviceLocator.RegisterType<IDataBaseAdapter, IDataBaseQueryService, DataBaseServerAdapter>(RegistrationType.Singleton);
            // The locator can't fill the adapter's bool: the one adapter is made binary-serialized, as the
            // database server side expects, and the connection service's factory hands back that same one.
            serviceLocator.RegisterType<DataBaseServerAdapter>(_ => new DataBaseServerAdapter(useBinarySerializer: true));
            // The factory discards its bool argument and resolves the adapter registration above,
            // which always builds the binary-serialized adapter.
            serviceLocator.RegisterType<DataBaseServerAdapter.Factory>(locator => _ => locator.ResolveType<DataBaseServerAdapter>());
            serviceLocator.RegisterType<IEstablishDataBaseConnectionService, EstablishDataBaseConnectionService>(RegistrationType.Singleton);
            
            // The host is an IPC client of the database server while being an IPC server to the
            // studio, so client services are registered for the database contract.
            UiPath.Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterClientServices<IDataBaseIpcService, IDataBaseIpcCallback>(serviceLocator);
            
            // The shared cleanup registrations come after the host's own registrations.
            UiPath.Studio.ProjectCleanup.ServiceRegistry.Register(serviceLocator);
            
            // Registering the locator as IServiceResolver lets services resolve other services at
            // run time.
            serviceLocator.RegisterInstance<IServiceResolver>(serviceLocator);
        }
    }
}
