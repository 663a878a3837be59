/*
 * Builds the dependency injection container for the remote debugging agent. It registers one
 * shared set of singletons for job conversion, package restore, executor proxying, call stack and
 * breakpoint evaluation, then adds the services for the transport named by the agent type. Tcp
 * adds a CoreIpc server and TcpAgent. SignalR adds the hub connection, command splitting and
 * joining, the protocol adapters, SignalrAgent and a project setup path chosen by whether Studio
 * Web options are present.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Abstractions;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.RemoteDebugging.Agent.Services;
using UiPath.RemoteDebugging.Agent.SignalR;
using UiPath.RemoteDebugging.Agent.Tcp;
using UiPath.RemoteDebugging.Agent.Tcp.Services;
using UiPath.CoreIpc;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Executor.Debugger.Client.Tcp.Services;
using UiPath.NuGet;
using UiPath.Executor.Debugger.Client.BreakEvaluator.Services;
using UiPath.Executor.Debugger.Client.CallStack.Services;
using UiPath.Executor.Debugger.Client.ContextConverter.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent;

public static class ServiceRegistry
{
    /// <summary>
    /// Returns the built provider together with the collection it came from. Only the SignalR
    /// branch reads options, and it dereferences options.StudioWebOptions, so Tcp callers may leave
    /// options null.
    /// </summary>
    public static (ServiceProvider Services, IServiceCollection Collection) RegisterServices(AgentType agentType, SignalrDebugOptions options = null)
    {
        // Every registration is a singleton, so each service type resolves to one instance per
        // provider. Factory lambdas run at first resolution, not here, which is why a forwarding
        // entry can come before the concrete type it points to.
        var services = new ServiceCollection()
                       .AddSingleton<IAccessTokenProvider, AgentAccessTokenProvider>()
                       .AddSingleton<IFeedsProvider, FeedsProvider>()
                       .AddSingleton<IPackageManager, PackageManager>()
                       .AddSingleton<IProjectRestoreSevice, ProjectRestoreSevice>()
                       .AddSingleton<ILocalProjectStorageService, LocalProjectStorageService>()
                       .AddSingleton<IJobValidator, JobValidator>()
                       .AddSingleton<IDebugProtocolVersionChecker, DebugProtocolVersionChecker>()
                       .AddSingleton<IDebugDataAdapter>(x => x.GetRequiredService<JobConverter>())
                       .AddSingleton<IProjectAssembliesDiscoveryService, ProjectAssembliesDiscoveryService>()
                       .AddSingleton<IJobConverter>(x => x.GetRequiredService<JobConverter>())
                       .AddSingleton<JobConverter>()
                       .AddSingleton<IDebugHostAdapter, DebugHostAdapter>()
                       .AddSingleton<IExecutorLogger>(x => x.GetRequiredService<RobotExecutorProxy>())
                       .AddSingleton<IRobotExecutorProxy>(x => x.GetRequiredService<RobotExecutorProxy>())
                       .AddSingleton<RobotExecutorProxy>()
                       .AddSingleton<Func<IStudioAgentOperations>>(s => () => s.GetRequiredService<IStudioAgentOperations>())
                       .AddSingleton(typeof(IStudioAgentOperations), StudioAgentOperationsProxyFactory.Create())
                       .AddSingleton<IWorkflowContextConverter, WorkflowContextConverter>()
                       .AddSingleton<Func<IExecutionCallstack>>(provider => () => provider.GetRequiredService<IExecutionCallstack>())
                       .AddSingleton<IExecutionCallstack, ExecutionCallstack>()
                       .AddSingleton<Func<IExecutionBreakEvaluator>>(provider => () => provider.GetRequiredService<IExecutionBreakEvaluator>())
                       .AddSingleton<Func<IWorkflowExecutionSkipBehavior>>(provider => () => null)
                       .AddSingleton<Func<IWorkflowExecutionPauseBehavior>>(provider => () => null)
                       .AddSingleton<IExecutionBreakEvaluator, ExecutionBreakEvaluator>()
                       .AddSingleton<Func<IProjectBreakpointResolver>>(provider => () => provider.GetRequiredService<IProjectBreakpointResolver>())
                       .AddSingleton<IProjectBreakpointResolver, ProjectBreakpointResolver>()
                       .AddSingleton<IZipService, ZipService>()
                       .AddSingleton<IFileSystem, FileSystem>()
                       .AddLogging();

        // Exactly one branch runs, and each branch supplies its own IProjectSetupService and agent
        // class. Any other AgentType value throws before a provider is built.
        switch (agentType)
        {
            case AgentType.Tcp:
                // Tcp has no project download service, so this factory delegate returns null,
                // whereas the SignalR branch resolves ProjectDownloadService.
                services
                    .AddSingleton<Func<IProjectDownloadService>>(provider => () => null)
                    .AddSingleton<IRobotExecutorProxyTcpServer, RobotExecutorProxyTcpServer>()
                    .AddSingleton<ITcpSettingsService, TcpSettingsService>()
                    .AddSingleton<ICallbackFactory, CallbackFactory>()
                    .AddSingleton<IProjectSetupService, ProjectSetupService>()
                    .AddSingleton<TcpAgent>()
                    .AddIpc();
                break;
            case AgentType.SignalR:
                // ISettingsOperations, like IStudioAgentOperations, is an instance made by its
                // proxy factory at registration time. The setup services and protocol adapters
                // come from the private helpers below.
                services
                    .AddSingleton<Func<IProjectDownloadService>>(s => () => s.GetRequiredService<IProjectDownloadService>())
                    .AddSingleton<IProjectDownloadService, ProjectDownloadService>()
                    .AddSingleton<IRobotExecutorSignalrClient, RobotExecutorSignalrClient>()
                    .AddSingleton<IExecutorCommandJoiner, ExecutorCommandJoiner>()
                    .AddSingleton<IExecutorCommandSplitter, ExecutorCommandSplitter>()
                    .AddSingleton<ISignalrCommandExecutor, SignalrCommandExecutor>()
                    .AddSingleton<IDebugHubConnection, DebugHubConnection>()
                    .AddSingleton(typeof(ISettingsOperations), SettingsProxyFactory.Create())
                    .AddSingleton<IOrchestratorBucketService, OrchestratorBucketService>()
                    .AddSignalrSetupService(options)
                    .AddDebugProtocolAdapters()
                    .AddSingleton<SignalrAgent>();
                break;
            default:
                throw new ArgumentException("Unknown transport");
        }

        // Type-registered singletons are created on first resolution rather than here. The two
        // proxy instances already exist by this point.
        var serviceProvider = services.BuildServiceProvider();
        return (serviceProvider, services);
    }

    /// <summary>
    /// Chooses by options.StudioWebOptions. When it is null, this keeps the real
    /// SignalrProfilingService with ProjectSetupService. Otherwise it swaps in
    /// NoOpSignalrProfilingService and puts the Studio Web token, HTTP client and download services
    /// behind StudioWebProjectSetupService.
    /// </summary>
    private static IServiceCollection AddSignalrSetupService(this IServiceCollection services, SignalrDebugOptions options)
    {
        return options.StudioWebOptions == null
            ? services.AddSingleton<ISignalrProfilingService, SignalrProfilingService>()
                .AddSingleton<IProjectSetupService, ProjectSetupService>()
            : services.AddSingleton<ISignalrProfilingService, NoOpSignalrProfilingService>()
                .AddSingleton<IStudioWebAccessTokenProvider, StudioWebAccessTokenProvider>()
                .AddSingleton<IStudioWebHttpClient, StudioWebHttpClient>()
                .AddSingleton<IStudioWebDownloadService, StudioWebDownloadService>()
                .AddSingleton<IProjectSetupService, StudioWebProjectSetupService>();
    }

    /// <summary>
    /// Registers each adapter version as a concrete singleton plus a Func that resolves it. A
    /// consumer holding the delegates then builds only the versions it actually invokes, and
    /// repeated calls return the same instance.
    /// </summary>
    private static IServiceCollection AddDebugProtocolAdapters(this IServiceCollection services)
    {
        return services.AddSingleton<IDebugSignalrProtocolAdapterFactory, DebugSignalrProtocolAdapterFactory>()
            .AddSingleton<DebugSignalrProtocolAdapterV1>()
            .AddSingleton<Func<DebugSignalrProtocolAdapterV1>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV1>())
            .AddSingleton<DebugSignalrProtocolAdapterV2>()
            .AddSingleton<Func<DebugSignalrProtocolAdapterV2>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV2>())
            .AddSingleton<DebugSignalrProtocolAdapterV21>()
            .AddSingleton<Func<DebugSignalrProtocolAdapterV21>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterV21>())
            .AddSingleton<DebugSignalrProtocolAdapterLatest>()
            .AddSingleton<Func<DebugSignalrProtocolAdapterLatest>>(s => () => s.GetRequiredService<DebugSignalrProtocolAdapterLatest>());
    }
}
