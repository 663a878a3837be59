/*
 * Registers the robot service's core components in the dependency injection container and adds the
 * executor IPC endpoint to a service host. Several concrete types are registered once and then
 * exposed under a second interface or as a hosted service by resolving that same registration, so
 * each role shares one instance. Some singletons are taken from properties of other services when
 * they are first resolved.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Robot.Core;
using UiPath.Service.Core;
using UiPath.Service.Core.Impl.Media;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Core.Utils;
using UiPath.Service.Messages;
using UiPath.Service.Orchestrator;
using UiPath.Service.Orchestrator.Clients;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Orchestrator.Logging;
using UiPath.Service.Settings;
using UiPath.UpdateService.Client.Api;

namespace UiPath.Service
{
	public static class CoreRobotServices
	{
		public static IServiceCollection AddCoreRobotServices(this IServiceCollection services)
		{
			return services.AddSingleton<IMessageDispatcher, MessageDispatcher>()
				.AddHostedService(s => (MessageDispatcher)s.GetRequiredService<IMessageDispatcher>())
				.AddHostedSingleton<IRobotSettings, RobotSettings>()
				.AddRobotTelemetry()
				.AddSingleton<Impl.ScreenshotUploader>()
				.AddHostedSingleton<OrchestratorController>()
				.AddSingleton<IOrchestratorController>(s => s.GetRequiredService<OrchestratorController>())
				.AddHostedSingleton<IRunningJobs, Impl.ExecutionManager>()
				.AddSingleton(s => (IExecutionManager)s.GetRequiredService<IRunningJobs>())
				.AddHostedSingleton<IServerlessController, ServerlessController>()
				.AddSingleton<IExecutorFactory, CoreExecutorFactory>()
				.AddSingleton<IPackageService, PackageService>()
				.AddSingleton<IProjectInstaller, ProjectInstaller>()
				.AddSingleton<MediaUploader>()
				.AddSingleton<IMessageBatchingFactory, MessageBatchingFactory>()
				.AddSingleton<IRobotUpdateService, RobotUpdateService>()
				.AddSingleton<IEnvironment, EnvironmentImpl>()
				.AddSingleton<FeatureFlags>()
				.AddSingleton((s) => s.GetRequiredService<IMessageDispatcher>().Scheduler)
				.AddSingleton((s) => s.GetRequiredService<IRobotSettings>().ConnectionSettings)
				.AddSingleton<IOrchestratorState, OrchestratorState>()
				.AddSingleton<IPackageManager, PackageManager>()
				.AddSingleton<IPersistenceBlobManager, PersistenceBlobManager>()
				.AddSingleton<IUnattendedSessions, UnattendedSessions>()
				.AddSingleton<IExecutorContract, ExecutorService>()
				.AddTransient<IThrottleTimer>((s) => new ThrottleTimer(s.GetRequiredService<IRobotSettings>().SessionCacheDuration));
		}
		public static ServiceHostBuilder AddExecutorEndpoint(this ServiceHostBuilder host)
		{
			return host.AddEndpoint<IExecutorContract, IExecutorContractCallback>();
		}
	}
}
