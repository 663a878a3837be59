/*
 * Sends ledger messages to an HTTP endpoint. SendMessagesAsync splits the input into batches
 * bounded by the UTF-8 size of each entity's CustomData. It then posts each batch's entities as
 * JSON through a named HttpClient wrapped in a retry policy. It returns the LedgerIds from batches
 * that got a success status, so the caller can see which messages went through. Start and stop do
 * no work.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.Http
{
    public class HttpLedgerForwarder : ILedgerForwarder
    {
        /// <summary>
        /// Responses with these statuses are treated as transient and retried; other failure
        /// statuses return at once.
        /// </summary>
        private static HashSet<HttpStatusCode> _retryableStatusCodes = new()
        {
            HttpStatusCode.RequestTimeout,
            HttpStatusCode.InternalServerError,
            HttpStatusCode.BadGateway,
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout
        };

        private readonly AsyncRetryPolicy<HttpResponseMessage> _retryPolicy;
        private readonly string _componentId;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly LedgerHttpOptions _ledgerHttpOptions;
        private readonly ILogger _logger;

        public IPartitionKeyStrategy PartitionKeyStrategy { get; }

        public bool EnablePartition { get; set; }

        public HttpLedgerForwarder(
            string componentId,
            LedgerHttpOptions ledgerHttpOptions,
            IHttpClientFactory httpClientFactory,
            ILogger logger,
            IPartitionKeyStrategy partitionKeyStrategy)
        {
            _componentId = componentId;
            _ledgerHttpOptions = ledgerHttpOptions;
            _httpClientFactory = httpClientFactory;
            _logger = logger;
            PartitionKeyStrategy = partitionKeyStrategy;

            // Retries on those statuses or on any thrown exception, waiting retryAttempt seconds
            // each time: with HttpRetryCount 2 that is up to three posts, pausing 1s and then 2s.
            _retryPolicy = Policy.HandleResult<HttpResponseMessage>(r => _retryableStatusCodes.Contains(r.StatusCode))
                .Or<Exception>()
                .WaitAndRetryAsync(_ledgerHttpOptions.HttpRetryCount, retryAttempt => TimeSpan.FromSeconds(retryAttempt));
        }

        /// <summary>
        /// There is no background work to start or stop, so both lifecycle calls just report
        /// Created.
        /// </summary>
        public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(LedgerTaskStatus.Created);
        }

        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(LedgerTaskStatus.Created);
        }

        /// <summary>
        /// Batches are posted one after another, and each successful batch's IDs are appended in
        /// order.
        /// </summary>
        public async Task<List<long>> SendMessagesAsync(IEnumerable<LedgerMessage> ledgerMessages, CancellationToken cancellationToken = default)
        {
            var sentIds = new List<long>();
            foreach (var batch in CreateBatches(ledgerMessages))
            {
                var result = await PublishMessages(batch, cancellationToken);
                sentIds.AddRange(result);
            }

            return sentIds;
        }

        private async Task<List<long>> PublishMessages(IEnumerable<LedgerMessage> ledgerMessages, CancellationToken cancellationToken)
        {
            var ledgers = ledgerMessages.Select(l => l.Entity);

            HttpResponseMessage? result;
            try
            {
                using var httpClient = _httpClientFactory.CreateClient(_ledgerHttpOptions.ClientName);
                using var content = JsonContent.Create(ledgers);
                // The cancellation token is passed to the post on every attempt.
                result = await _retryPolicy.ExecuteAsync(() =>
                    httpClient.PostAsync(_ledgerHttpOptions.Api, content, cancellationToken));

                // If retries run out on a retryable status, the last response lands here, and the
                // batch yields no IDs without logging.
                return result.IsSuccessStatusCode ? ledgerMessages.Select(l => l.Entity.LedgerId).ToList() : new List<long>();
            }
            catch (Exception e)
            {
                // Reached when an exception outlasts all retries; the error is logged and the
                // whole batch counts as unsent.
                _logger.LogError(e, $" {ledgerMessages.Count()} Ledger events failed be published for Component {_componentId}.");
                return new();
            }
        }

        /// <summary>
        /// Yields batches lazily, so each one is posted before the next is built. Only CustomData
        /// bytes count toward BatchSizeLimit.
        /// </summary>
        private IEnumerable<List<LedgerMessage>> CreateBatches(IEnumerable<LedgerMessage> ledgerMessages)
        {
            long currentSize = 0;
            var batch = new List<LedgerMessage>();
            foreach (var msg in ledgerMessages)
            {
                var newSize = Encoding.UTF8.GetByteCount(msg.Entity.CustomData);
                // A message that would push the running total past the limit closes the current
                // batch: with a 30 MiB limit, messages of 20 MiB and 15 MiB go into separate
                // batches.
                if (currentSize + newSize > _ledgerHttpOptions.BatchSizeLimit)
                {
                    yield return batch;
                    batch = new();
                    currentSize = 0;
                }

                batch.Add(msg);
                currentSize += newSize;
            }

            yield return batch;
        }
    }
}
