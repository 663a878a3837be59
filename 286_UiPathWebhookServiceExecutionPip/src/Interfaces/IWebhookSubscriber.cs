/*
 * A webhook target: its id, POST url, insecure-SSL flag and authentication handler.
 */
using System;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookSubscriber
	{
		string Id { get; }

		Uri Url { get; }

		bool AllowInsecureSsl { get; }

		IWebhookAuthenticationHandler Authentication { get; }
	}
}
