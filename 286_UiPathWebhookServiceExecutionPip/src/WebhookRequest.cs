/*
 * Record of one subscriber delivery: the subscriber, the last request sent, the final response and
 * exception from the policy result, and the outcome. The internal constructor and setters leave
 * creating and changing it to this assembly.
 */
using System;
using System.Net.Http;

using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public class WebhookRequest
	{
		internal WebhookRequest(IWebhookSubscriber webhook, HttpRequestMessage request)
		{
			this.Webhook = webhook;
			this.Request = request;
		}

		public IWebhookSubscriber Webhook { get; internal set; }

		public HttpRequestMessage Request { get; internal set; }

		public HttpResponseMessage Response { get; internal set; }

		public WebhookRequestOutcome Outcome { get; internal set; }

		public Exception Exception { get; internal set; }
	}
}
