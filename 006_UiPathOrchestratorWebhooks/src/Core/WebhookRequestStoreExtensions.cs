/*
 * Converts one subscriber's Polly result into a WebhookRequest, classifies its outcome, stores it
 * and returns it to the executor.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Polly;
using Polly.Bulkhead;
using Polly.CircuitBreaker;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Extension methods for <see cref="IWebhookRequestStore"/>.
    /// </summary>
    internal static class WebhookRequestStoreExtensions
    {
        /// <summary>
        /// Appends a webhook event request to the store.
        /// </summary>
        public static async Task<WebhookRequest> AppendAsync(this IWebhookRequestStore store,
            IWebhook subscriber, HttpRequestMessage request, PolicyResult<HttpResponseMessage> result)
        {
            // Bulkhead rejections become Throttled and open circuits become Dropped; every other
            // failure, including cancellation, is Failed. Response prefers the final result and
            // falls back to the last handled transient response.
            var wreq = new WebhookRequest(subscriber, request)
            {
                Response = result.Result ?? result.FinalHandledResult,
                Exception = result.FinalException,
                Outcome = result.Outcome switch
                {
                    OutcomeType.Successful =>
                        WebhookRequestOutcome.Successful,
                    OutcomeType.Failure when result.FinalException is BulkheadRejectedException =>
                        WebhookRequestOutcome.Throttled,
                    OutcomeType.Failure when result.FinalException is BrokenCircuitException =>
                        WebhookRequestOutcome.Dropped,
                    _ =>
                        WebhookRequestOutcome.Failed,
                }
            };

            // Returns the stored entry, so SendRequestsAsync callers get the same objects the
            // store received.
            await store.AppendAsync(wreq);

            return wreq;
        }
    }
}
