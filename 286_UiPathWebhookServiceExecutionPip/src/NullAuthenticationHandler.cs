/*
 * No-op authentication: one shared instance that leaves each request unchanged and completes at
 * once.
 */
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	internal sealed class NullAuthenticationHandler : IWebhookAuthenticationHandler
	{
		public static NullAuthenticationHandler Instance { get; } = new NullAuthenticationHandler();

		private NullAuthenticationHandler()
		{ }

		public Task AuthenticateAsync(HttpRequestMessage request) => Task.CompletedTask;
	}
}
