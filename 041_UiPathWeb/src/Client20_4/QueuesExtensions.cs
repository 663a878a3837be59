namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using Newtonsoft.Json;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Queues.
    /// </summary>
    public static class QueuesExtensions
    {
            /// <summary>
            /// creates a QueueItem which transitions from New to InProgress
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            public static UiPath.Web.Client20_4.Models.QueueItemDto StartTransaction(this IQueues operations, UiPath.Web.Client20_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client20_4.Models.StartTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking on the async call with GetAwaiter().GetResult() rethrows the original
                // exception rather than wrapping it in an AggregateException. It holds the calling
                // thread until the request completes.
                return operations.StartTransactionAsync(startTransactionParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// creates a QueueItem which transitions from New to InProgress
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client20_4.Models.QueueItemDto> StartTransactionAsync(this IQueues operations, UiPath.Web.Client20_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client20_4.Models.StartTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Disposing the HTTP operation response here is safe only because Body is read
                // before the using block ends. Code that later needs headers or the status code
                // must read them inside this block, or call StartTransactionWithHttpMessagesAsync
                // directly.
                using (var _result = await operations.StartTransactionWithHttpMessagesAsync(startTransactionParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is the deserialized QueueItemDto. This method adds nothing beyond
                    // unwrapping it from the response object.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Adds a new QueueItem.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            public static UiPath.Web.Client20_4.Models.QueueItemDto AddQueueItem(this IQueues operations, UiPath.Web.Client20_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client20_4.Models.QueueItemParameters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This uses the same blocking pattern as StartTransaction. The organization unit
                // id is passed through unchanged, and null leaves the call unscoped on the client
                // side.
                return operations.AddQueueItemAsync(queueItemParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Adds a new QueueItem.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client20_4.Models.QueueItemDto> AddQueueItemAsync(this IQueues operations, UiPath.Web.Client20_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client20_4.Models.QueueItemParameters), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context. This is what keeps the blocking AddQueueItem wrapper from deadlocking
                // on a UI or request thread.
                using (var _result = await operations.AddQueueItemWithHttpMessagesAsync(queueItemParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The response wrapper is disposed as soon as the body is returned. Only the
                    // DTO outlives this call.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Atomic operation which adds QueueItems in bulk.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            public static UiPath.Web.Client20_4.Models.BulkOperationResponseDtoFailedQueueItemDto BulkAddQueueItems(this IQueues operations, UiPath.Web.Client20_4.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Any exception from the async call surfaces here unwrapped. The bulk result is
                // returned as received from BulkAddQueueItemsAsync.
                return operations.BulkAddQueueItemsAsync(bulkAddQueueItemsParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Atomic operation which adds QueueItems in bulk.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client20_4.Models.BulkOperationResponseDtoFailedQueueItemDto> BulkAddQueueItemsAsync(this IQueues operations, UiPath.Web.Client20_4.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Unlike the single-item methods, bulkAddQueueItemsParameters has no default
                // value, so every caller must supply it. Per the summary, the items are added as
                // one atomic operation. The returned DTO carries the items that failed.
                using (var _result = await operations.BulkAddQueueItemsWithHttpMessagesAsync(bulkAddQueueItemsParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the body is kept. Response headers and the status code are discarded
                    // along with the disposed wrapper.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Sets result of transaction
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            public static void SetTransactionResultById(this IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The blocking form has no cancellation token, so the request runs with the
                // default token and cannot be cancelled by the caller.
                operations.SetTransactionResultByIdAsync(id, setTransactionParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Sets result of transaction
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit id
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SetTransactionResultByIdAsync(this IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.SetTransactionResultByIdWithHttpMessagesAsync(id, setTransactionParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
