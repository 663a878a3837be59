/*
 * Posts one serialized webhook event to each subscriber in parallel through a Polly policy that
 * retries transient failures and caps concurrency with a bulkhead. The payload is serialized once
 * and size-checked; an oversized event sends nothing and yields an empty array. Each attempt
 * rebuilds the request, tags retries with their attempt number and lets the subscriber's
 * authentication handler sign it. The final result, outcome and timings go to the request store
 * through the AppendAsync extension, and Task.WhenAll gathers the resulting entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Polly;
using Polly.Bulkhead;
using Polly.CircuitBreaker;
using UiPath.Orchestrator.Webhooks.Dto;
using UiPath.Orchestrator.Webhooks.Serialization;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// <see cref="IWebhookRequestExecutor"/> implementation using Polly for resilient execution.
    /// </summary>
    public sealed class PollyWebhookRequestExecutor : IWebhookRequestExecutor
    {
        /// <summary>
        /// Context key written by the retry callback and read before each attempt to set the retry
        /// header.
        /// </summary>
        private const string RetryAttemptsKey = "RetryAttempts";

        private readonly AsyncPolicy<HttpResponseMessage> _policy;
        private readonly WebhookRequestLimits _limits;
        private readonly IPayloadSerializer _serializer;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IWebhookRequestStore _webhookRequestStore;
        private readonly ILogger _logger;
        /// <summary>
        /// Sampled once at construction, so later log-level changes do not affect debug logging
        /// here.
        /// </summary>
        private readonly bool _debugLoggingEnabed;

        /// <summary>
        /// Creates a new <see cref="PollyWebhookRequestExecutor"/> instance.
        /// </summary>
        public PollyWebhookRequestExecutor(
            UiPathWebhooksConfig config,
            IHttpClientFactory httpClientFactory,
            IPayloadSerializer serializer,
            IWebhookRequestStore webhookRequestStore,
            ILogger logger)
        {
            _logger = logger;
            _debugLoggingEnabed = _logger.IsDebugEnabled;
            _serializer = serializer;
            _httpClientFactory = httpClientFactory;
            _webhookRequestStore = webhookRequestStore;
            _limits = config.RequestLimits;
            _policy = CreateExecutionPolicy();
        }

        /// <inheritdoc/>
        public Task<WebhookRequest[]> SendRequestsAsync(
            IEnumerable<IWebhook> subscribers, WebhookEventDto evt, CancellationToken cancellationToken = default)
        {
            // NOTE: payload length is always the same for the event and each request, it is ok to serialize the payload once (why it is here)
            // to avoid serializing the event for each request (in `HandleRequestMessageAsync`).
            if (!TrySerializeToBuffer(evt, out var payloadBytes))
            {
                _logger.WarnFormat(CultureInfo.InvariantCulture, "{0} cannot be sent: max request size reached: {1}", evt, _limits.MaxPayloadSize);
                return Task.FromResult(Array.Empty<WebhookRequest>());
            }

            // One task per subscriber; they all start together and only the bulkhead limits how
            // many send at once.
            return Task.WhenAll(subscribers.Select(async subscriber =>
            {
                //NOTE: do not dispose response object
                var watch = Stopwatch.StartNew();
                var http = _httpClientFactory.GetHttpClient(subscriber);
                var result = await _policy.ExecuteAndCaptureAsync(async (context, ct) =>
                {
                    // The stopwatch pauses after each attempt and resumes on the next, so the
                    // logged HTTP time sums attempts but excludes retry delays.
                    watch.Start();
                    try
                    {
                        // Content and request are created fresh per attempt because an
                        // HttpRequestMessage can be sent only once.
                        var content = new ByteArrayContent(payloadBytes);
                        _serializer.SetContentType(content);

                        var request = new HttpRequestMessage(HttpMethod.Post, subscriber.Url)
                        {
                            Content = content
                        };

                        // Absent on the first attempt; a retry carries its number, e.g. 1 on the
                        // first retry.
                        if (context.TryGetValue(RetryAttemptsKey, out object attemptValue))
                        {
                            request.Headers.Add("X-UIPATH-Retry", attemptValue.ToString());
                        }

                        // Runs after content and headers are set, so a signing handler hashes the
                        // exact bytes sent.
                        await subscriber.Authentication.AuthenticateAsync(request);

                        // Returns once response headers arrive; the body is left unread.
                        return await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
                    }
                    finally
                    {
                        watch.Stop();
                    }
                }, new Context(evt.EventId), cancellationToken);

                if (_debugLoggingEnabed)
                {
                    _logger.DebugFormat(result.FinalException,
                        "Completed '{0}' event to {1}, outcome: {2}, time (http): {3:0.#} ms, time (total): {4:0.#} ms",
                        evt, subscriber.Url, result.Outcome, watch.ElapsedMilliseconds, (DateTime.UtcNow - evt.Timestamp).TotalMilliseconds);
                }

                // After the last retry of a transient response, e.g. a 503, Result is null and
                // FinalHandledResult holds it. When both are null, as after an exception, no
                // request message is recorded.
                return await _webhookRequestStore.AppendAsync(subscriber, (result.Result ?? result.FinalHandledResult)?.RequestMessage, result);
            }));
        }

        private AsyncPolicy<HttpResponseMessage> CreateExecutionPolicy()
        {
            // Network errors, timeouts surfaced as TaskCanceledException, and 5xx or 408 responses
            // count as transient.
            PolicyBuilder<HttpResponseMessage> errorPolicy = Policy
                .Handle<HttpRequestException>()
                .Or<TaskCanceledException>()
                .OrResult<HttpResponseMessage>(resp => resp.IsTransientHttpError());


            // With no RetryAfter delays configured, each request gets a single attempt.
            var retryPolicy = (IAsyncPolicy<HttpResponseMessage>)Policy.NoOpAsync<HttpResponseMessage>();
            if (_limits.RetryAfter?.Any() == true)
            {
                // https://github.com/App-vNext/Polly/wiki/Outcome-based-transient-faults#retry
                retryPolicy = errorPolicy.WaitAndRetryAsync(
                    _limits.RetryAfter,
                    (result, retryAfter, retryCount, ctx) =>
                    {
                        // Pass the retry metadata to the context for a later usage (send request)
                        ctx[RetryAttemptsKey] = retryCount;

                        // Logs the status code for a failed response, otherwise the exception
                        // type.
                        if (_debugLoggingEnabed)
                        {
                            _logger.DebugFormat(result.Exception,
                                "Webhook request attempt failed with {0}, next attempt ({1}) in {2}",
                                result.Result is not null ? result.Result.StatusCode.ToString() : result.Exception.GetType().Name, retryCount, retryAfter);
                        }
                    });
            }

            // Allows MaxParallelRequests concurrent sends and MaxQueuedRequests waiting. Beyond
            // that it throws BulkheadRejectedException, which is recorded as Throttled.
            var bulkheadPolicy =
                Policy.BulkheadAsync<HttpResponseMessage>(_limits.MaxParallelRequests, _limits.MaxQueuedRequests);

            // Retry wraps the bulkhead, so each attempt re-enters it. A bulkhead rejection is not
            // among the handled errors and ends the request without a retry.
            return Policy.WrapAsync(retryPolicy, bulkheadPolicy);
        }

        private bool TrySerializeToBuffer(object payload, out byte[] buffer)
        {
            // Returns false when the serialized payload would exceed MaxPayloadSize.
            return _serializer.TrySerialize(payload, _limits.MaxPayloadSize, out buffer);
        }
    }
}
