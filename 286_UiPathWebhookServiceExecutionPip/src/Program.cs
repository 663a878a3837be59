using System.Threading.Tasks;
using DataAccess.Ledger;
using DataAccess.Ledger.Config;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Orchestrator.SQL.Client;
using UiPath.Orchestrator.Webhook.Client;
using UiPath.Orchestrator.Webhooks.Serialization;
using UiPath.WebhookService.Domain;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;
using UiPath.WebhookService.Health;
using UiPath.WebhookService.Telemetry;

namespace UiPath.WebhookService.ExecutionPipeline
{
	/// <summary>
	/// The webhook service: ledger events go through the buffer to the worker, which sends them to the
	/// subscribers that the orchestrator's database lists.
	/// </summary>
	public static class Program
	{
		public static Task Main(string[] args) => CreateHostBuilder(args).Build().RunAsync();

		public static HostApplicationBuilder CreateHostBuilder(string[] args)
		{
			var builder = Host.CreateApplicationBuilder(args);
			var configuration = builder.Configuration;
			var services = builder.Services;

			services.Configure<WebhookServiceConfig>(configuration.GetSection(nameof(WebhookServiceConfig)));
			services.Configure<OrchestratorSqlClientSettings>(configuration.GetSection(nameof(OrchestratorSqlClientSettings)));
			services.Configure<LedgerConfiguration>(configuration.GetSection(nameof(LedgerConfiguration)));
			services.AddMemoryCache();

			services.AddAutoMapper(_ => { }, typeof(WebhookDtoMaps));
			services.AddScoped<UiPathContext>();
			services.AddScoped<OrchestratorWebhookSqlClient>();
			services.AddSingleton<IOrchestratorWebhookClientContract, ScopedOrchestratorWebhookClient>();
			services.AddSingleton<IEventSubscribersCache, EventSubscribersCache>();
			services.AddSingleton<IEventSubscribersStore, DefaultEventSubscribersStore>();

			services.AddSingleton<IWebhookEventBuffer, InMemoryWebhookEventBuffer>();
			services.AddSingleton<IPayloadSerializer, JsonPayloadSerializer>();
			services.AddSingleton<IWebhookRequestStore, NullWebhookRequestStore>();
			services.AddSingleton<ISubscriberCircuitBreaker, SubscriberCircuitBreaker>();
			services.SetupDefaultHttpClient();
			services.SetupUnsecureHttpClient();
			services.AddSingleton<IWebhookHttpClientFactory, DefaultHttpClientFactory>();
			services.AddSingleton<IWebhookRequestExecutor, PollyWebhookRequestExecutor>();

			services.AddSingleton<ITelemetryRecorder, NullTelemetryRecorder>();
			services.AddSingleton<IServiceHealth, ServiceHealthDto>();
			services.AddSingleton<IEventDtoProducer, EventDtoProducer>();
			services.AddSingleton<LedgerFactory>();
			LedgerFactory.ConfigureLedgerTypes(services);

			services.AddHostedService<DefaultWebhookWorker>();
			services.AddHostedService<LedgerEventListener>();
			return builder;
		}
	}
}
