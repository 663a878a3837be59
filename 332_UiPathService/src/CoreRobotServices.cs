using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Service.Core;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Core.Utils;
using UiPath.Service.Messages;
using UiPath.Service.Orchestrator;
using UiPath.Service.Orchestrator.Clients;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Settings;

namespace UiPath.Service
{
	public static class CoreRobotServices
	{
		public static IServiceCollection AddCoreRobotServices(this IServiceCollection services)
		{
			// Scheduler and ConnectionSettings are singletons taken once from the dispatcher and
			// settings singletons, so every consumer gets the same objects. IThrottleTimer is
			// transient, so each resolve builds a new ThrottleTimer from SessionCacheDuration as
			// it is at that moment.
			return services.AddHostedSingleton<IMessageDispatcher, MessageDispatcher>()
				.AddHostedSingleton<IRobotSettings, RobotSettings>()
				.AddHostedSingleton<IRobotTelemetryClient, RobotTelemetryClient>()
				.AddHostedSingleton<Impl.ScreenshotUploader>()
				.AddHostedSingleton<OrchestratorController>()
				.AddHostedSingleton<IRunningJobs, Impl.ExecutionManager>()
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
