/*
 * Sends nothing anywhere and only counts appended requests by outcome, in four thread-safe
 * counters exposed through the properties.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Webhook request store implementation that does nothing (NO-OP pattern).
    /// </summary>
    internal sealed class NullWebhookRequestStore : IWebhookRequestStore
    {
        /// <summary>
        /// Changed only through Interlocked and read with Interlocked.Read, so 64-bit values are
        /// never torn on 32-bit platforms.
        /// </summary>
        private long _successfulRequests;
        private long _failedRequests;
        private long _throttledRequests;
        private long _droppedRequests;

        /// <summary>
        /// Gets a singleton instance of <see cref="NullWebhookRequestStore"/>.
        /// </summary>
        public static NullWebhookRequestStore Instance { get; } = new();

        private NullWebhookRequestStore()
        {
        }

        /// <inheritdoc/>
        public long SuccessfulRequests => Interlocked.Read(ref _successfulRequests);

        /// <inheritdoc/>
        public long FailedRequests => Interlocked.Read(ref _failedRequests);

        /// <inheritdoc/>
        public long ThrottledRequests => Interlocked.Read(ref _throttledRequests);

        /// <inheritdoc/>
        public long DroppedRequests => Interlocked.Read(ref _droppedRequests);

        /// <inheritdoc/>
        public Task AppendAsync(WebhookRequest request)
        {
            // RequestCounter returns the matching field by reference, so one Interlocked call
            // serves all four counters.
            Interlocked.Increment(ref RequestCounter(request.Outcome));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Any outcome value not listed also counts as failed.
        /// </summary>
        private ref long RequestCounter(WebhookRequestOutcome outcome)
        {
            switch (outcome)
            {
                case WebhookRequestOutcome.Successful:
                    return ref _successfulRequests;
                case WebhookRequestOutcome.Dropped:
                    return ref _droppedRequests;
                case WebhookRequestOutcome.Throttled:
                    return ref _throttledRequests;
                case WebhookRequestOutcome.Failed:
                default:
                    return ref _failedRequests;
            }
        }
    }
}
