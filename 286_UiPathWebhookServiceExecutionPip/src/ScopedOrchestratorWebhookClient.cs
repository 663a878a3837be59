using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Orchestrator.SQL.Client;
using UiPath.Orchestrator.Web.Client20191.Models;
using UiPath.Orchestrator.Webhook.Client;

namespace UiPath.WebhookService.ExecutionPipeline
{
	/// <summary>
	/// The server's webhook client as the subscriber store holds it: each lookup runs part 297's SQL
	/// client in a scope of its own, with its own database context, so the workers' lookups never
	/// share a context.
	/// </summary>
	public sealed class ScopedOrchestratorWebhookClient : IOrchestratorWebhookClientContract
	{
		private readonly IServiceScopeFactory _scopes;

		public ScopedOrchestratorWebhookClient(IServiceScopeFactory scopes)
		{
			_scopes = scopes;
		}

		public async Task<IReadOnlyList<WebhookDto>> GetSubscribersAsync(long TenantId, CancellationToken cancellationToken)
		{
			await using var scope = _scopes.CreateAsyncScope();
			return await scope.ServiceProvider.GetRequiredService<OrchestratorWebhookSqlClient>().GetSubscribersAsync(TenantId, cancellationToken);
		}
	}
}
