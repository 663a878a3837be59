/*
 * Registers the workflow plugin's execution, debugging, remote-debugging and compilation services
 * with a service locator, split by process: RegisterInShellProcess fills the shell's locator and
 * RegisterInProjectProcess the project's. Each call pairs one or more interfaces with an
 * implementation, or supplies a factory lambda, and either picks a lifetime with RegistrationType
 * or leaves the locator's default. InitializeShellServices resolves a type registered in
 * RegisterInShellProcess, so it has to run after that method.
 */
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.OrchestratorSignalrHub.Client.Services;
using UiPath.Profiling.Api.Interfaces;
using UiPath.Profiling.Api.Services;
using UiPath.Service.Api;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ProjectCompiler.Interfaces;
using UiPath.Studio.ProjectCompiler.Services;
using UiPath.Studio.Workflow.Shared.Execution;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.Studio.Plugin.Workflow.Execution;

public static class ServiceRegistry
{
    /// <summary>
    /// Calls that pass no RegistrationType get the locator's default lifetime, while SingleInstance
    /// and MultiInstance choose one explicitly; changing a lifetime here changes whether consumers
    /// share one object.
    /// </summary>
    public static void RegisterInShellProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        serviceLocator.RegisterType<Services.IExecutorProxyProvider, Services.ExecutorProxyProvider>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<IExecutorCommandSplitter, ExecutorCommandSplitter>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<IExecutorCommandJoiner, ExecutorCommandJoiner>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<IDebugHubConnection, DebugHubConnection>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<ISignalrCommandExecutor, SignalrCommandExecutor>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<IAccessTokenProvider, AccessTokenProvider>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<ISignalrCommandNameResolver, ExecutorCommandNameResolver>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<Signalr.Services.IStudioOrchestratorBucketService, Signalr.Services.StudioOrchestratorBucketService>(RegistrationType.SingleInstance);

        // SignalrExecutorProxy is registered under its concrete class only, with no interface, so
        // consumers must request the class itself.
        serviceLocator.RegisterType<Signalr.Services.SignalrExecutorProxy>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<Signalr.Services.IDebugSignalrProtocolAdapterFactory, Signalr.Services.DebugSignalrProtocolAdapterFactory>(RegistrationType.SingleInstance);
        // The protocol adapter versions are also registered by concrete class with no interface,
        // so each one is resolved by its exact type.
        serviceLocator.RegisterType<Signalr.Services.DebugSignalrProtocolAdapterV1>(RegistrationType.SingleInstance);
        serviceLocator.RegisterType<Signalr.Services.DebugSignalrProtocolAdapterV2>(RegistrationType.SingleInstance);
        serviceLocator.RegisterType<Signalr.Services.DebugSignalrProtocolAdapterV21>(RegistrationType.SingleInstance);
        serviceLocator.RegisterType<Signalr.Services.DebugSignalrProtocolAdapterLatest>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<Services.TcpExecutorProxy>(RegistrationType.SingleInstance);
        // The interface is mapped through a lambda that resolves the concrete TcpExecutorProxy
        // registration instead of naming the class a second time, so a request for either
        // ITcpExecutorProxy or TcpExecutorProxy ends at that single SingleInstance registration
        // and yields the same object.
        serviceLocator.RegisterType<Services.Interfaces.ITcpExecutorProxy>(resolver => resolver.ResolveType<Services.TcpExecutorProxy>(), RegistrationType.SingleInstance);

        serviceLocator.RegisterType<IDebugHostAdapter, DebugHostAdapter>();
        // One call maps three interfaces to RobotExecutorProxy, so the proxy, logger and
        // debugger-events lookups all go through the same SingleInstance registration.
        serviceLocator.RegisterType<IRobotExecutorProxy, IExecutorLogger, UiPath.Models.IDebuggerEvents, RobotExecutorProxy>(RegistrationType.SingleInstance);

        // RobotStudioBridge likewise backs the locals, call-stack, expression-evaluation and
        // executor interfaces through a single SingleInstance registration.
        serviceLocator.RegisterType<Services.ILocalsProvider, Services.ICallstackProvider, IExpressionEvaluator, Services.IExecutor, Services.RobotStudioBridge>(RegistrationType.SingleInstance);

        // DesignerDebugProxy serves both the find service and the navigator interface from the
        // debugger navigation namespace.
        serviceLocator.RegisterType<Services.IDesignerFindService, Debugger.Navigation.Services.IDesignerNavigator, Services.DesignerDebugProxy>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<Services.IExecutionValidationService, Services.ExecutionValidationService>();

        // WorkflowExecutor is exposed under the desktop contracts' IExecutionService rather than
        // under an interface from this plugin's Services namespace.
        serviceLocator.RegisterType<UiPath.Studio.Contracts.Desktop.IExecutionService, Services.WorkflowExecutor>();
        serviceLocator.RegisterType<Services.IExecutionStartOptionsBuilder, Services.ExecutionStartOptionsBuilder>();
        serviceLocator.RegisterType<Services.IExecutionStartConfigurator, Services.ExecutionStartConfigurator>();
        serviceLocator.RegisterType<Services.IWorkflowExecutorStateService, Services.WorkflowExecutorStateService>();

        serviceLocator.RegisterType<Debugger.Execution.Services.IIgnoredTrackRecordsService, Debugger.Execution.Services.IgnoredTrackRecordsService>();

        serviceLocator.RegisterType<ViewModels.Interfaces.IUnattendedRobotViewModel, ViewModels.UnattendedRobotViewModel>();
        serviceLocator.RegisterType<ViewModels.Interfaces.IRemoteDebuggingSettingsViewModel, ViewModels.RemoteDebuggingSettingsViewModel>();
        serviceLocator.RegisterType<Views.ExecutionSettingsEditor>();

        serviceLocator.RegisterType<Services.IExecutionTrailShellService, Services.ExecutionTrailProxy>();
        serviceLocator.RegisterType<Services.ICoverageActivityReaderService, Services.CoverageActivityReaderService>();

        serviceLocator.RegisterType<IExecutionDataService, ExecutionDataService>();
        serviceLocator.RegisterType<IRemoteFilesService, Signalr.Services.RemoteFilesService>();
        serviceLocator.RegisterType<Signalr.Services.IProjectUploadPackager, Signalr.Services.ProjectUploadPackager>();
        serviceLocator.RegisterType<IZipService, ZipService>();
        serviceLocator.RegisterType<IProjectAssembliesDiscoveryService, ProjectAssembliesDiscoveryService>(RegistrationType.SingleInstance);
        serviceLocator.RegisterType<Services.IRemoteDebugSettingsService, Services.RemoteDebugSettingsService>(RegistrationType.SingleInstance);
        serviceLocator.RegisterType<Services.Interfaces.IExecutionAgentDetailsService, Services.ExecutionAgentDetailsService>(RegistrationType.SingleInstance);

        serviceLocator.RegisterType<IAssemblyXamlHashExtractor, AssemblyXamlHashExtractor>();
        serviceLocator.RegisterType<ICompilationCache, CompilationCache>();

        // These three are the only explicit MultiInstance registrations, unlike the SingleInstance
        // and default-lifetime entries around them.
        serviceLocator.RegisterType<IWorkflowDocumentPreprocessor, WorkflowDocumentPreprocessor>(RegistrationType.MultiInstance);
        serviceLocator.RegisterType<IProjectCompilerService, ProjectCompilerService>(RegistrationType.MultiInstance);
        serviceLocator.RegisterType<Services.IExecutionCompilationService, Services.ExecutionCompilationService>(RegistrationType.MultiInstance);

        serviceLocator.RegisterType<IWorkflowReferencesService, WorkflowReferencesService>();
    }

    public static void InitializeShellServices(IServiceResolver serviceResolver)
    {
        // The result is discarded; resolving it here only makes sure the SingleInstance service is
        // built by this point rather than on its first use elsewhere.
        serviceResolver.ResolveType<Services.Interfaces.IExecutionAgentDetailsService>();
    }

    /// <summary>
    /// Registers the project process's own set, separate from the shell set; two of its five
    /// entries are factory lambdas rather than type mappings.
    /// </summary>
    public static void RegisterInProjectProcess(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<Services.IDesignerDebugService, Services.DesignerDebugService>();
        serviceLocator.RegisterType<Services.IExecutionTrailProjectEndpoint, Services.ExecutionTrailProjectEndpoint>();
        serviceLocator.RegisterType<Services.IExecutionTrailRepository, Services.ExecutionTrailRepository>();
        // IStudioOperations is not built from a class but returned by
        // StudioOperationsProxyFactory.Create, and the resolver argument is not used.
        serviceLocator.RegisterType<IStudioOperations>(_ => StudioOperationsProxyFactory.Create(), RegistrationType.SingleInstance);
        // IStudioAgentOperations resolves through the IStudioOperations registration, so both
        // interfaces share the one object that Create produced.
        serviceLocator.RegisterType<IStudioAgentOperations>(resolver => resolver.ResolveType<IStudioOperations>(), RegistrationType.SingleInstance);
    }
}
