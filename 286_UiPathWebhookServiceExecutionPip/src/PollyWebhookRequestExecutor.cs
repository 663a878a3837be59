/*
 * Sends one event to all of its subscribers in parallel and records each delivery.
 * SendRequestsAsync serializes the payload once, within the configured size limit. For each
 * subscriber it runs an HTTP POST through one shared Polly policy: retries with configured delays
 * on network errors, timeouts and transient statuses, wrapped around a bulkhead that caps
 * concurrent and queued attempts across all events. Each policy result becomes a stored
 * WebhookRequest, and the event itself is marked skipped, complete or failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using UiPath.Orchestrator.Webhooks.Serialization;

using Polly;
using Polly.Bulkhead;

using UiPath.WebhookService.Domain;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class PollyWebhookRequestExecutor : IWebhookRequestExecutor
	{
		/// <summary>
		/// Context key that onRetry writes the retry number to, so the next attempt can send it in
		/// the retry header.
		/// </summary>
		private const string RetryAttemptsKey = "RetryAttempts";

		/// <summary>
		/// Built once and shared by every call, so the bulkhead limits apply across all events and
		/// subscribers together.
		/// </summary>
		private readonly AsyncPolicy<HttpResponseMessage> _policy;

		private readonly IPayloadSerializer _serializer;

		private readonly IWebhookHttpClientFactory _httpClientFactory;

		private readonly IWebhookRequestStore _webhookRequestStore;

		private readonly ILogger<PollyWebhookRequestExecutor> _logger;

		private readonly WebhookServiceConfig _config;

		public PollyWebhookRequestExecutor(IOptions<WebhookServiceConfig> settings,
			IWebhookHttpClientFactory httpClientFactory,
			IPayloadSerializer serializer,
			IWebhookRequestStore webhookRequestStore,
			ILogger<PollyWebhookRequestExecutor> logger)
		{
			_config = settings?.Value ?? throw new ArgumentNullException(nameof(settings));

			_logger = logger;
			_serializer = serializer;
			_httpClientFactory = httpClientFactory;
			_webhookRequestStore = webhookRequestStore;

			// Must run after _config and _logger are set, because the policy reads config values
			// and its retry callback logs.
			_policy = CreateExecutionPolicy();
		}

		public async Task<WebhookRequest[]> SendRequestsAsync(IEnumerable<IWebhookSubscriber> subscribers,
			IEvent webhookEvent,
			CancellationToken cancellationToken = default)
		{
			if (webhookEvent == null)
			{
				throw new ArgumentNullException(nameof(webhookEvent));
			}

			byte[] payloadBytes;

			// Log entries written while this event is sent, including those from the
			// per-subscriber sends, fall under its telemetry scope.
			using var _ = this._logger.BeginScope(webhookEvent.Telemetry);

			try
			{
				// The bytes are produced once and reused for every subscriber and every retry. If
				// the payload does not fit MaxPayloadSize, the event is marked skipped and no
				// request is made.
				if (!TrySerializeToBuffer(webhookEvent.Payload, out payloadBytes))
				{
					webhookEvent.Skipped($"MaxPayloadSize");
					this._logger.LogWarning("Event cannot be sent due to max request size reached: {MaxPayloadSize}", this._config.MaxPayloadSize);
					return Array.Empty<WebhookRequest>();
				}

				this._logger.LogInformation("Event sent to request executor");

				// All subscriber sends start at once, and WhenAll keeps their results in
				// subscriber order. The policy captures exceptions thrown by attempts, so an
				// exception here comes from code outside it, such as the client factory or the
				// request store.
				var requests = await Task.WhenAll(subscribers.Select(subscriber => SendRequestAsync(subscriber)));

				// Complete is called even when some or every delivery failed; the per-subscriber
				// outcomes exist only in the returned records.
				webhookEvent.Complete();

				this._logger.LogInformation("Event completed successfully");

				return requests;
			}
			catch (Exception e)
			{
				// Records the message on the event, then rethrows so the caller still sees the
				// exception.
				webhookEvent.Fail(e.Message);

				this._logger.LogError(e, "Could not send webhook event");
				throw;
			}

			// One subscriber's delivery: gets its client, runs Execute through the policy, logs
			// the outcome and stores a WebhookRequest.
			async Task<WebhookRequest> SendRequestAsync(IWebhookSubscriber subscriber)
			{
				// The stopwatch runs from here until the first attempt ends, then resumes for each
				// retry. The logged http time therefore covers any wait before the first attempt
				// and every attempt, but not the sleeps between retries.
				var watch = Stopwatch.StartNew();
				var http = this._httpClientFactory.GetHttpClient(subscriber);

				async Task<HttpResponseMessage> Execute(Context context, CancellationToken ct)
				{
					watch.Start();
					try
					{
						// Content and request are rebuilt on every attempt because an
						// HttpRequestMessage cannot be sent twice.
						var content = new ByteArrayContent(payloadBytes);
						this._serializer.SetContentType(content);

						var request = new HttpRequestMessage(HttpMethod.Post, subscriber.Url) {Content = content};

						// The key is absent on the first attempt, so no retry header is sent; the
						// first retry sends 1, the second sends 2.
						if (context.TryGetValue(RetryAttemptsKey, out var attempts))
						{
							request.Headers.Add(CustomHttpHeaders.RetryCount, attempts.ToString());
						}

						// Runs last because the signature handler hashes the finished content.
						await subscriber.Authentication.AuthenticateAsync(request);

						// Returns once the response headers arrive, without buffering the body.
						return await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
					}
					finally
					{
						watch.Stop();
					}
				}

				// A fresh Context per subscriber, keyed by the event id, keeps each subscriber's
				// retry count separate.
				var result = await this._policy.ExecuteAndCaptureAsync(Execute, new Context(webhookEvent.Payload.EventId), cancellationToken);

				// Error is used only when the final attempt threw. A transient status still
				// returned after the last retry has no FinalException, so it logs at Debug.
				this._logger.Log(result.FinalException == null ? LogLevel.Debug : LogLevel.Error, result.FinalException,
					"Webhook request to {Url}, outcome: {Outcome}, time (http): {3:0.#} ms, time (total): {4:0.#} ms",
					subscriber.Url,
					result.Outcome,
					watch.ElapsedMilliseconds,
					(DateTime.UtcNow - webhookEvent.Payload.Timestamp).TotalMilliseconds);

				// A successful response is in Result. When retries run out on a transient status,
				// the response is in FinalHandledResult instead. The request is null when no
				// response came back.
				return await this._webhookRequestStore.AppendAsync(subscriber, (result.Result ?? result.FinalHandledResult)?.RequestMessage, result);
			}
		}

		private AsyncPolicy<HttpResponseMessage> CreateExecutionPolicy()
		{
			// BulkheadRejectedException is not among these conditions, so an attempt rejected by
			// the bulkhead is not retried.
			var withRetryConditions = Policy
				.Handle<HttpRequestException>()  // network-related errors
				.Or<TaskCanceledException>()     // timeouts / not user's cancellation
				.OrResult<HttpResponseMessage>(resp => resp.IsTransientHttpError());

			// With a null or empty RetryAfter, retries are off and every send makes exactly one
			// attempt.
			IAsyncPolicy<HttpResponseMessage> retryPolicy = Policy.NoOpAsync<HttpResponseMessage>();
			if (this._config.RetryAfter?.Any() == true)
			{
				// i starts at 1 and the last delay repeats. With the defaults [0, 15s, 60s] and 5
				// retries, the waits are 0, 15s, 60s, 60s and 60s.
				retryPolicy = withRetryConditions.WaitAndRetryAsync(
					retryCount: this._config.MaxRetryRequests,
					sleepDurationProvider: i => this._config.RetryAfter[Math.Min(i, this._config.RetryAfter.Length) - 1],
					onRetry: (result, retryAfter, retryCount, ctx) =>
					{
						ctx[RetryAttemptsKey] = retryCount;

						this._logger.LogDebug(result.Exception,
							"Webhook request attempt to {Url} failed with '{StatusCode}', next attempt ({retryCount}) in {retryAfter}",
							result.Result?.RequestMessage?.RequestUri,
							result.Result != null ? result.Result.StatusCode.ToString() : result.Exception?.Message,
							retryCount,
							retryAfter);
					});
			}

			// At most MaxParallelRequests attempts run at once and up to MaxQueuedRequests wait;
			// any further attempt is rejected at once.
			var bulkheadPolicy = Policy.BulkheadAsync<HttpResponseMessage>(this._config.MaxParallelRequests, this._config.MaxQueuedRequests);

			// Retry is the outer policy, so each retry passes through the bulkhead again and no
			// bulkhead slot is held while sleeping.
			return Policy.WrapAsync(retryPolicy, bulkheadPolicy);
		}

		private bool TrySerializeToBuffer(object payload, out byte[] buffer)
			=> this._serializer.TrySerialize(payload, this._config.MaxPayloadSize, out buffer);
	}
}
