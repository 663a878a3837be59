/*
 * Sending settings: user agent, timeout, retry delays and count, payload size limit and bulkhead
 * sizes.
 */
using System;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class WebhookServiceConfig
	{
		public int MaxQueueCapacity { get; set; } = 1000;

		public int MaxWorkerCount { get; set; } = 1;

		public string HttpClientUserAgent { get; set; } = "UiPath-Orchestrator/Webhooks";

		public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(15);

		/// <summary>
		/// Indexed by retry number, with the last entry reused for later retries.
		/// </summary>
		public TimeSpan[] RetryAfter { get; set; } = {
			TimeSpan.Zero,
			TimeSpan.FromSeconds(15),
			TimeSpan.FromSeconds(60)
		};

		public int MaxPayloadSize { get; set; } = 1048576;

		/// <summary>
		/// Counts retries after the first attempt, so the default allows up to 6 attempts.
		/// </summary>
		public int MaxRetryRequests { get; set; } = 5;

		/// <summary>
		/// Scales with core count; for example, 8 cores give 800 concurrent attempts.
		/// </summary>
		public int MaxParallelRequests { get; set; } = 100 * Environment.ProcessorCount;

		public int MaxQueuedRequests { get; set; } = 1000;

		/// <summary>
		/// How long a subscriber's circuit breaker stays open; 0 turns circuit breaking off.
		/// </summary>
		public int SubscriberCircuitBreakerExpirationSeconds { get; set; }
	}
}
