/*
 * Builds the Autofac container that the command-line app resolves all of its services from. The
 * constructor keeps the caller's console and starts SearchAssemblies with this assembly. AppRunner
 * later passes that list to CommandRunner, so callers can add more assemblies before Build. Build
 * registers command services, tracing and telemetry parts, helpers and ready-made instances, then
 * adds one shared HTTP API client per endpoint. Every client draws its HttpClient from the single
 * IOrchestratorConnectionData instance registered here.
 */
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Parsers;
using UiPath.CommandLine.Core.Services;
using UiPath.CommandLine.Core.Services.Impl;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.TraceListeners;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.CommandLine.Core.Utils.Impl;
using UiPath.Orchestrator.Web.ClientV3;
using UiPath.Studio.ProjectPackager.Packager.Services;
using UiPath.Workflow.StandaloneAnalyzer;
using UiPath.Workflow.StandaloneAnalyzer.Interfaces;

namespace UiPath.CommandLine.Core
{
	public class AppContainerBuilder
	{
        /// <summary>
        /// Registered as a ready instance, so every component that resolves IConsole receives this
        /// same object.
        /// </summary>
        private readonly IConsole _console;

        /// <summary>
        /// Assemblies that hold the command option types. AppRunner converts this list to an array
        /// for CommandRunner, so anything appended after that point is not seen.
        /// </summary>
        public List<Assembly> SearchAssemblies { get; }

        public AppContainerBuilder(IConsole console)
        {
            SearchAssemblies = new List<Assembly> { GetType().Assembly };
            _console = console;
        }

		/// <summary>
		/// Each call starts a fresh ContainerBuilder, so repeated calls give independent
		/// containers. They share only _console, and each call creates new connection data,
		/// analyzer and packager.
		/// </summary>
		public IContainer Build()
		{
			var builder = new ContainerBuilder();

			builder.RegisterInstance(_console).As<IConsole>();

			// Registered under its own interface and under IService of the options type it
			// handles, so it can be resolved either way. The same pattern repeats for the other
			// command services.
			builder.RegisterType<DeployService>()
				.As<IDeployService>()
				.As<IService<Arguments.Package.DeployOptions>>();

			builder.RegisterType<JobService>()
				.As<IService<Arguments.Job.RunJobOptions>>();

			builder.RegisterType<DeployAssetsService>()
				.As<IService<Arguments.Asset.DeployAssetsOptions>>();

			builder.RegisterType<DeleteAssetsService>()
				.As<IService<Arguments.Asset.DeleteAssetsOptions>>();

			// SingleInstance keeps one trace configuration per container, so every component that
			// resolves it reads and changes the same settings.
			builder.RegisterType<Trace.TraceConfiguration>()
				.As<Trace.ITraceConfiguration>()
                .SingleInstance();

			builder.RegisterType<DependenciesTraceService>()
				.As<IDependenciesTraceService>();

			// The listeners are registered only as their concrete types and use Autofac's default
			// per-dependency lifetime, so each resolve creates a new listener.
			builder.RegisterType<BusinessTraceListener>();

			builder.RegisterType<DependenciesTraceListener>();

			builder.RegisterType<BusinessTraceCollectorListener>();

            // The trace source, the business trace service and the telemetry service are
            // singletons, so everything that resolves them within one container shares one
            // instance.
            builder.RegisterType<BusinessTraceSource>().SingleInstance();

            builder.RegisterType<BusinessTraceService>()
				.As<IBusinessTraceService>()
				.SingleInstance();

            builder.RegisterType<TelemetryService>()
                .As<ITelemetryService>()
                .SingleInstance();

			builder.RegisterType<AnalyzeService>()
				.As<IAnalyzeService>()
				.As<IService<Arguments.Package.AnalyzeOptions>>();

			builder.RegisterType<PackService>()
				.As<IPackService>()
				.As<IService<Arguments.Package.PackOptions>>();

			builder.RegisterType<RestoreService>()
				.As<IRestoreService>()
				.As<IService<Arguments.Package.RestoreOptions>>();

			// Plain test runs and parallel test runs are separate IService entries, each keyed by
			// its own options type.
			builder.RegisterType<TestService>()
				.As<IService<Arguments.Test.RunTestsOptions>>();

            builder.RegisterType<ParallelTestsService>()
                .As<IService<Arguments.Test.ParallelTestsOptions>>();

            builder.RegisterType<AssetsParser>()
                .As<IAssetsParser>();

			builder.RegisterType<PathUtilService>()
				.As<IPathUtilService>();

			builder.RegisterType<PackageUtilService>()
				.As<IPackageUtilService>();

			builder.RegisterType<UploadPackageUtilService>()
				.As<IUploadPackageUtilService>();

			// Uses the default per-dependency lifetime, unlike the singleton clients registered
			// below.
			builder.RegisterType<OrchestratorTransientClientFactory>()
				.As<IOrchestratorTransientClientFactory>();

			// singletons

			builder.RegisterInstance(new OrchestratorConnectionData()).As<IOrchestratorConnectionData>();
			// The analyzer and the packager are created by their factories right away during
			// Build, not at resolve time, even for commands that never use them.
			builder.RegisterInstance(WorkflowAnalyzerServiceFactory.CreateStandaloneAnalyzer()).As<IWorkflowAnalyzerService>();
            builder.RegisterInstance(ProjectPackagerServiceFactory.CreateStandalonePackager(null)).As<IProjectPackagerService>();

			// Registration order does not matter here, because the client lambdas run only when a
			// client is first resolved.
			RegisterOrchestratorClients(builder);

			return builder.Build();
		}

		/// <summary>
		/// Each client gets a fresh NSwagClientConfig and the result of HttpClient() on the shared
		/// connection data. SingleInstance makes each lambda run once, at first resolve, so
		/// whatever HttpClient() returns at that moment stays with that client for the container's
		/// lifetime.
		/// </summary>
		private static void RegisterOrchestratorClients(ContainerBuilder builder)
		{
			builder
				.Register(c => new TestSetsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<ITestSetsClient>()
                .SingleInstance();

			builder
				.Register(c => new AssetsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IAssetsClient>()
                .SingleInstance();

			builder
				.Register(c => new FoldersClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IFoldersClient>()
                .SingleInstance();

            builder
                .Register(c => new BackgroundTaskClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
                .As<IBackgroundTaskClient>()
                .SingleInstance();

            builder
                .Register(c => new PackageFeedsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
                .As<IPackageFeedsClient>()
                .SingleInstance();

			builder
				.Register(c => new ProcessesClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IProcessesClient>()
                .SingleInstance();

			builder
				.Register(c => new LibrariesClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<ILibrariesClient>()
                .SingleInstance();

			builder
				.Register(c => new ReleasesClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IReleasesClient>()
                .SingleInstance();

			builder
				.Register(c => new RobotsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IRobotsClient>()
                .SingleInstance();

			builder
				.Register(c => new SessionsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<ISessionsClient>()
                .SingleInstance();

			builder
				.Register(c => new TestAutomationClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<ITestAutomationClient>()
                .SingleInstance();

			builder
				.Register(c => new JobsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IJobsClient>()
                .SingleInstance();

			builder
				.Register(c => new EnvironmentsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<IEnvironmentsClient>()
                .SingleInstance();

			builder
				.Register(c => new TestSetExecutionsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
				.As<ITestSetExecutionsClient>()
                .SingleInstance();

            builder
                .Register(c => new RobotLogsClient(new NSwagClientConfig(), c.Resolve<IOrchestratorConnectionData>().HttpClient()))
                .As<IRobotLogsClient>()
                .SingleInstance();
        }
	}
}
