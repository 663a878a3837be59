/*
 * Builds the dependency-injection container for the remote agent in one of three modes: a TCP
 * debugging executor, a SignalR debugging executor, or a packager. A common set of singletons is
 * registered first (file system, zip, project storage and restore, package feeds, access tokens,
 * telemetry, logging). The AgentType switch then adds each mode's own services through private
 * extension methods. Several concrete singletons are registered once and exposed under more than
 * one interface, and many services also get a Func factory that resolves from the provider on each
 * call. The caller receives the built provider together with the collection it was built from.
 */
using System;
using System.IO.Abstractions;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Executor.Debugger.Client;
using UiPath.Executor.Debugger.Client.BreakEvaluator.Services;
using UiPath.Executor.Debugger.Client.CallStack.Services;
using UiPath.Executor.Debugger.Client.ContextConverter.Services;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Executor.Debugger.Client.Tcp.Services;
using UiPath.NuGet;
using UiPath.RemoteAgent.Analytics;
using UiPath.RemoteAgent.Analytics.Services;
using UiPath.RemoteAgent.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Packager.Services;
using UiPath.RemoteAgent.Services;
using UiPath.RemoteDebugging.Agent.Services;
using UiPath.RemoteDebugging.Agent.Tcp;
using UiPath.RemoteDebugging.Agent.Tcp.Services;
using UiPath.Robot.Api.Shared;
using UiPath.Service.Api;
// The later agent's names of the program's executor classes (RemoteDebugging.Agent).
using IAgentProtocolVersionChecker = UiPath.RemoteDebugging.Agent.Services.IDebugProtocolVersionChecker;
using AgentProtocolVersionChecker = UiPath.RemoteDebugging.Agent.Services.DebugProtocolVersionChecker;
using IProjectRestoreService = UiPath.RemoteDebugging.Agent.Services.IProjectRestoreSevice;
using ProjectRestoreService = UiPath.RemoteDebugging.Agent.Services.ProjectRestoreSevice;
using IExecutorProjectSetupService = UiPath.Executor.Debugger.Client.Services.IProjectSetupService;
using ExecutorProjectSetupService = UiPath.RemoteDebugging.Agent.Services.ProjectSetupService;
using ExecutorWebProjectSetupService = UiPath.RemoteDebugging.Agent.SignalR.StudioWebProjectSetupService;
using SignalrDebugAgent = UiPath.RemoteDebugging.Agent.SignalR.SignalrAgent;
using ISignalrProfilingService = UiPath.RemoteDebugging.Agent.SignalR.ISignalrProfilingService;
using SignalrProfilingService = UiPath.RemoteDebugging.Agent.SignalR.SignalrProfilingService;
using NoOpSignalrProfilingService = UiPath.RemoteDebugging.Agent.SignalR.NoOpSignalrProfilingService;
using ProjectDownloadService = UiPath.RemoteDebugging.Agent.SignalR.ProjectDownloadService;
using IRobotExecutorSignalrClient = UiPath.RemoteDebugging.Agent.SignalR.IRobotExecutorSignalrClient;
using RobotExecutorSignalrClient = UiPath.RemoteDebugging.Agent.SignalR.RobotExecutorSignalrClient;
using IStudioWebAccessTokenProvider = UiPath.RemoteDebugging.Agent.SignalR.IStudioWebAccessTokenProvider;
using IDebugSignalrProtocolAdapterFactory = UiPath.RemoteDebugging.Agent.SignalR.IDebugSignalrProtocolAdapterFactory;
using DebugSignalrProtocolAdapterFactory = UiPath.RemoteDebugging.Agent.SignalR.DebugSignalrProtocolAdapterFactory;
using DebugSignalrProtocolAdapterV1 = UiPath.RemoteDebugging.Agent.SignalR.DebugSignalrProtocolAdapterV1;
using DebugSignalrProtocolAdapterV2 = UiPath.RemoteDebugging.Agent.SignalR.DebugSignalrProtocolAdapterV2;
using DebugSignalrProtocolAdapterV21 = UiPath.RemoteDebugging.Agent.SignalR.DebugSignalrProtocolAdapterV21;
using DebugSignalrProtocolAdapterV22 = UiPath.RemoteDebugging.Agent.SignalR.DebugSignalrProtocolAdapterLatest;
using DebugSignalrProtocolAdapterLatest = UiPath.RemoteDebugging.Agent.SignalR.DebugSignalrProtocolAdapterLatest;
using ISignalrCommandNameResolver = UiPath.Robot.Activities.Api.ISignalrCommandNameResolver;
using SignalrDebugCommandHandler = UiPath.RemoteAgent.Executor.Signalr.Services.SignalrDebugCommandHandler;
using PackagerHub = UiPath.OrchestratorSignalrHub.Client.Services;

namespace UiPath.RemoteAgent;
/// <summary>
/// Public entry points are RegisterPackagerServices for the packager and RegisterServices for the
/// executor modes; both end in the private three-argument overload.
/// </summary>
public static class ServiceRegistry
{
    /// <summary>
    /// Supplies the packager options and passes no debug options, because only the ExecutorSignalR
    /// branch reads debug options.
    /// </summary>
    public static (ServiceProvider serviceProvider, IServiceCollection services) RegisterPackagerServices(PackagerOptions packagerOptions) => RegisterServices(AgentType.Packager, null, packagerOptions);

    /// <summary>
    /// Forwards with packager options set to null; the debug options are read only by the
    /// ExecutorSignalR branch, where AddExecutorSignalrSetupService uses them to choose the setup
    /// services.
    /// </summary>
    public static (ServiceProvider, IServiceCollection) RegisterServices(AgentType agentType, SignalrDebugOptions? options = null) => RegisterServices(agentType, options, packagerOptions: null);

    /// <summary>
    /// Returns both the built provider and the collection; the provider is built from the
    /// registrations present at that moment, so anything added to the collection afterwards is not
    /// seen by it.
    /// </summary>
    private static (ServiceProvider, IServiceCollection) RegisterServices(AgentType agentType, SignalrDebugOptions? debugOptions, PackagerOptions? packagerOptions)
    {
        // StudioAgentOperationsProxyFactory.Create runs here, during registration, and its result
        // is registered as a ready instance. The Func registered next resolves that same singleton
        // each time it is invoked.
        IServiceCollection services = new ServiceCollection()
            .AddSingleton<IFileSystem, FileSystem>()
            .AddSingleton<IZipService, ZipService>()
            .AddSingleton(typeof(IStudioAgentOperations), StudioAgentOperationsProxyFactory.Create())
            .AddSingleton<Func<IStudioAgentOperations>>(s => () => s.GetRequiredService<IStudioAgentOperations>())
            .AddSingleton<IAgentProtocolVersionChecker, AgentProtocolVersionChecker>()
            .AddSingleton<IJobValidator, JobValidator>()
            .AddSingleton<ILocalProjectStorageService, LocalProjectStorageService>()
            .AddSingleton<IProjectRestoreService, ProjectRestoreService>()
            .AddSingleton<IPackageManager, PackageManager>()
            .AddSingleton<IFeedsProvider, FeedsProvider>()
            .AddSingleton<IAccessTokenProvider, AgentAccessTokenProvider>()
            .AddTelemetryServices()
            .AddLogging();

        // Each branch adds only its own mode's services, so interfaces such as IExecutorLogger and
        // ISettingsOperations are registered with one implementation per container.
        switch (agentType)
        {
            case AgentType.ExecutorTcp:
                // TCP mode registers no IProjectDownloadService, so the
                // Func<IProjectDownloadService> factory here returns null whenever it is called.
                services
                    .AddDebuggerServices()
                    .AddSingleton<TcpAgent>()
                    .AddSingleton<IExecutorProjectSetupService, ExecutorProjectSetupService>()
                    .AddSingleton<ICallbackFactory, CallbackFactory>()
                    .AddSingleton<ITcpSettingsService, TcpSettingsService>()
                    .AddSingleton<IRobotExecutorProxyTcpServer, RobotExecutorProxyTcpServer>()
                    .AddSingleton<Func<IProjectDownloadService>>(provider => () => null!)
                    .AddIpc();
                break;
            case AgentType.ExecutorSignalR:

                // ExecutorSignalR combines the debugger services, the SignalR command services and
                // the protocol adapters. The Func<IProjectDownloadService> registered here
                // resolves the real singleton, unlike the TCP branch.
                services
                    .AddDebuggerServices()
                    .AddSignalrServices()
                    .AddSingleton<SignalrDebugCommandHandler>()
                    .AddSingleton<SignalrDebugAgent>()
                    .AddExecutorSignalrSetupService(debugOptions)
                    .AddDebugProtocolAdapters()
                    .AddSingleton<ISettingsOperations>(SettingsProxyFactory.Create())
                    .AddSingleton<IOrchestratorBucketService, OrchestratorBucketService>()
                    .AddSingleton<IProjectDownloadService, ProjectDownloadService>()
                    .AddSingleton<Func<IProjectDownloadService>>(s => () => s.GetRequiredService<IProjectDownloadService>())
                    .AddSingleton<ISignalrCommandNameResolver, ExecutorCommandNameResolver>()
                    .AddSingleton<IRobotExecutorSignalrClient, RobotExecutorSignalrClient>();
                break;
            case AgentType.Packager:

                // The null-forgiving operator only silences the nullable warning.
                // AddPackagerServices reads packagerOptions.EnableRobotLogging, so a null value
                // fails there; RegisterPackagerServices is the path that supplies real options.
                services
                    .AddPackagerServices(packagerOptions!)
                    .AddStudioWebServices()
                    .AddSingleton<IPackagerProxyClient, PackagerSignalrClient>()
                    .AddSingleton<IStudioWebAccessTokenProvider, PackagerAccessTokenProvider>();
                break;

            // Reached for any AgentType value not listed above, including an undefined integer
            // cast to the enum.
            default:
                throw new ArgumentException("Unknown transport");
        }

        return (services.BuildServiceProvider(), services);
    }

    /// <summary>
    /// Registers the packager's command handling, its IPC proxy to the executor, its logging and
    /// its own hub connection. Robot logging is switched on or off through packagerOptions.
    /// </summary>
    private static IServiceCollection AddPackagerServices(this IServiceCollection services, PackagerOptions packagerOptions)
    {
        // ActivatorUtilities builds PackagerCommandHandler with packagerOptions passed explicitly
        // and every other constructor parameter taken from the provider. As a singleton it is
        // built once, on first resolution. PackagerExecutorIpcProxy is registered once and
        // forwarded to both IPackagerExecutorProxy and IExecutorLogger, so both interfaces share
        // one instance.
        services.AddSingleton<PackagerCommandHandler>(x => ActivatorUtilities.CreateInstance<PackagerCommandHandler>(x, packagerOptions))
            .AddTransient<ICloudHttpClient, CloudHttpClient>()
            .AddSingleton<IGovernancePolicyService, GovernancePolicyService>()
            .AddSingleton<PackagerExecutorIpcProxy>()
            .AddSingleton<IPackagerExecutorProxy>(x => x.GetRequiredService<PackagerExecutorIpcProxy>())
            .AddSingleton<IExecutorLogger>(x => x.GetRequiredService<PackagerExecutorIpcProxy>())
            .AddSingleton<IPackagerWebProjectSetupService, PackagerWebProjectSetupService>()
            .AddSingleton<IStartOptionsBuilder, StartOptionsBuilder>()
            .AddSingleton<IRobotLogger<PackJobResult>, RobotPackagerLogger>()
            // The hub connection to the server, for the packager's commands.
            .AddSingleton<PackagerHub.IDebugHubConnection>(x => new PackagerHub.DebugHubConnection(
                refresh => x.GetRequiredService<IAccessTokenProvider>().GetTokenAsync(refresh), Enum.GetNames(typeof(PackagerSignalrCommandType))))
            .AddSingleton<PackagerHub.ISignalrCommandExecutor, PackagerHub.SignalrCommandExecutor>()
            .AddSingleton(typeof(ISettingsOperations), SettingsProxyFactory.Create())
            .AddTransient<ILocalStorageService, LocalStorageService>();

        // With robot logging on, an IJobExecutor IPC proxy is created now, during registration. It
        // targets a named pipe derived from "Executor_" plus the current process id, so each agent
        // process gets its own pipe name.
        if (packagerOptions.EnableRobotLogging)
        {
            services.AddSingleton(typeof(IJobExecutor), IpcHelpers.CreateProxy<IJobExecutor>
                (UiPath.Service.Api.Communication.RobotPipeSettings(PipeUtils.GetPipeName
                    ($"Executor_{UiPath.Robot.Api.Shared.EnvironmentUtils.CurrentProcessId}"))));
        }
        else
        {
            // With robot logging off, resolving IJobExecutor yields null instead of a proxy.
            services.AddSingleton<IJobExecutor>(_ => null!);
        }

        return services;
    }

    /// <summary>
    /// Chooses the project setup and profiling services from the debug options. A null options
    /// object and options with null StudioWebOptions are treated the same way.
    /// </summary>
    private static IServiceCollection AddExecutorSignalrSetupService(this IServiceCollection services, SignalrDebugOptions? options)
    {
        // Without Studio Web options, the standard executor project setup and real SignalR
        // profiling are used.
        if (options?.StudioWebOptions is null)
        {
            return services
                .AddSingleton<ISignalrProfilingService, SignalrProfilingService>()
                .AddSingleton<IExecutorProjectSetupService, ExecutorProjectSetupService>();
        }

        // With Studio Web options, the Studio Web HTTP and download services and a Studio Web
        // token provider are added. Profiling becomes the no-op variant, and project setup goes
        // through the web implementation.
        return services
            .AddStudioWebServices()
            .AddSingleton<IStudioWebAccessTokenProvider, StudioWebAccessTokenProvider>()
            .AddSingleton<ISignalrProfilingService, NoOpSignalrProfilingService>()
            .AddSingleton<IExecutorProjectSetupService, ExecutorWebProjectSetupService>();
    }

    /// <summary>
    /// Used by both executor modes. JobConverter and RobotExecutorProxy are each registered once as
    /// concrete types and forwarded to their interfaces, so IJobConverter and IDebugDataAdapter
    /// share one converter, and IRobotExecutorProxy and IExecutorLogger share one proxy. The skip
    /// and pause behavior factories return null when invoked, and the other Func registrations
    /// resolve their singletons on each call.
    /// </summary>
    private static IServiceCollection AddDebuggerServices(this IServiceCollection services) =>
        services
            .AddSingleton<Func<IProjectBreakpointResolver>>(provider => () => provider.GetRequiredService<IProjectBreakpointResolver>())
            .AddSingleton<IProjectBreakpointResolver, ProjectBreakpointResolver>()
            .AddSingleton<IExecutionBreakEvaluator, ExecutionBreakEvaluator>()
            .AddSingleton<Func<IExecutionBreakEvaluator>>(provider => () => provider.GetRequiredService<IExecutionBreakEvaluator>())
            .AddSingleton<Func<IWorkflowExecutionSkipBehavior>>(provider => () => null!)
            .AddSingleton<Func<IWorkflowExecutionPauseBehavior>>(provider => () => null!)
            .AddSingleton<IExecutionCallstack, ExecutionCallstack>()
            .AddSingleton<Func<IExecutionCallstack>>(provider => () => provider.GetRequiredService<IExecutionCallstack>())
            .AddSingleton<IWorkflowContextConverter, WorkflowContextConverter>()
            .AddSingleton<IDebugHostAdapter, DebugHostAdapter>()
            .AddSingleton<JobConverter>()
            .AddSingleton<IJobConverter>(x => x.GetRequiredService<JobConverter>())
            .AddSingleton<IDebugDataAdapter>(x => x.GetRequiredService<JobConverter>())
            .AddSingleton<IProjectAssembliesDiscoveryService, ProjectAssembliesDiscoveryService>()
            .AddSingleton<IRuntimeChangesRepository, RuntimeChangesRepository>()
            .AddSingleton<RobotExecutorProxy>()
            .AddSingleton<IRobotExecutorProxy>(x => x.GetRequiredService<RobotExecutorProxy>())
            .AddSingleton<IExecutorLogger>(x => x.GetRequiredService<RobotExecutorProxy>());

    /// <summary>
    /// Shared by the packager and by ExecutorSignalR with Studio Web options; in each container it
    /// is added at most once.
    /// </summary>
    private static IServiceCollection AddStudioWebServices(this IServiceCollection services) =>
        services
            .AddSingleton<IStudioWebHttpClient, StudioWebHttpClient>()
            .AddSingleton<IStudioWebDownloadService, StudioWebDownloadService>();


    /// <summary>
    /// As in the packager's logging branch, the IJobExecutor proxy is created at registration time
    /// on the per-process "Executor_" pipe. In this mode it is always registered.
    /// </summary>
    private static IServiceCollection AddSignalrServices(this IServiceCollection services) =>
        services.AddSingleton<ISignalrCommandExecutor, SignalrCommandExecutor>()
                .AddSingleton<IExecutorCommandSplitter, ExecutorCommandSplitter>()
                .AddSingleton<IExecutorCommandJoiner, ExecutorCommandJoiner>()
                .AddSingleton(typeof(IJobExecutor), IpcHelpers.CreateProxy<IJobExecutor>
                    (UiPath.Service.Api.Communication.RobotPipeSettings(PipeUtils.GetPipeName
                        ($"Executor_{UiPath.Robot.Api.Shared.EnvironmentUtils.CurrentProcessId}"))))
                .AddSingleton<IRobotLogger<RunJobResult>, RobotDebugLogger>()
                .AddSingleton<IDebugHubConnection, DebugHubConnection>();

    /// <summary>
    /// Each adapter is a singleton with a matching Func that resolves the same instance when
    /// called. The factory interface is registered alongside them.
    /// </summary>
    private static IServiceCollection AddDebugProtocolAdapters(this IServiceCollection services) =>
        services.AddSingleton<IDebugSignalrProtocolAdapterFactory, DebugSignalrProtocolAdapterFactory>()
                .AddSingleton<DebugSignalrProtocolAdapterV1>()
                .AddSingleton<Func<DebugSignalrProtocolAdapterV1>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV1>())
                .AddSingleton<DebugSignalrProtocolAdapterV2>()
                .AddSingleton<Func<DebugSignalrProtocolAdapterV2>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV2>())
                .AddSingleton<DebugSignalrProtocolAdapterV21>()
                .AddSingleton<Func<DebugSignalrProtocolAdapterV21>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV21>())
                .AddSingleton<DebugSignalrProtocolAdapterV22>()
                .AddSingleton<Func<DebugSignalrProtocolAdapterV22>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV22>())
                .AddSingleton<DebugSignalrProtocolAdapterLatest>()
                .AddSingleton<Func<DebugSignalrProtocolAdapterLatest>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterLatest>());

    /// <summary>
    /// Telemetry consists of the analytics provider and its context provider, both singletons, and
    /// is added for every agent type.
    /// </summary>
    private static IServiceCollection AddTelemetryServices(this IServiceCollection services) =>
        services
            .AddSingleton<ITelemetryProvider, AnalyticsProvider>()
            .AddSingleton<IAnalyticsContextProvider, AnalyticsContextProvider>();
}
