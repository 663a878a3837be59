/*
 * A hosted background service that also reports whether it is running.
 */
using Microsoft.Extensions.Hosting;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookWorker : IHostedService
	{
		bool IsRunning { get; }
	}
}
