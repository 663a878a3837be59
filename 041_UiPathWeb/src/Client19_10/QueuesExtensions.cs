namespace UiPath.Web.Client19_10
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Queues.
    /// </summary>
    public static class QueuesExtensions
    {
            /// <summary>
            /// Queue Transaction
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='startTransactionParameters'>
            /// start Transaction model
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            public static UiPath.Web.Client19_10.Models.QueueItemDto StartTransaction(this IQueues operations, UiPath.Web.Client19_10.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client19_10.Models.StartTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks the calling thread until the request completes. The async form uses
                // ConfigureAwait(false), so this does not deadlock on a single-threaded
                // synchronization context, but it still holds a thread for the whole request.
                return operations.StartTransactionAsync(startTransactionParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Queue Transaction
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='startTransactionParameters'>
            /// start Transaction model
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client19_10.Models.QueueItemDto> StartTransactionAsync(this IQueues operations, UiPath.Web.Client19_10.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client19_10.Models.StartTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Passing null for custom headers means only the organization unit header, when
                // one is given, is added to the request. A null xUIPATHOrganizationUnitId leaves
                // the target unit for the underlying call to decide.
                using (var _result = await operations.StartTransactionWithHttpMessagesAsync(startTransactionParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response, so the
                    // returned object does not depend on the response staying open.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Add Queue Item
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='queueItemParameters'>
            /// Item to create
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            public static UiPath.Web.Client19_10.Models.QueueItemDto AddQueueItem(this IQueues operations, UiPath.Web.Client19_10.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client19_10.Models.QueueItemParameters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This has the same blocking behaviour as StartTransaction. A null
                // queueItemParameters is passed through unchanged, and whether it is rejected is
                // up to the underlying call.
                return operations.AddQueueItemAsync(queueItemParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Add Queue Item
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='queueItemParameters'>
            /// Item to create
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client19_10.Models.QueueItemDto> AddQueueItemAsync(this IQueues operations, UiPath.Web.Client19_10.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client19_10.Models.QueueItemParameters), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Only the deserialized body is returned. The HTTP response is disposed when this
                // block exits, so callers never see status codes or headers; use
                // AddQueueItemWithHttpMessagesAsync directly if those are needed.
                using (var _result = await operations.AddQueueItemWithHttpMessagesAsync(queueItemParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The response is disposed as soon as the body has been taken. Any stream held
                    // by the response is closed at that point.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Bulk Add Queue Items
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='bulkAddQueueItemsParameters'>
            /// A collection of queue Items
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            public static UiPath.Web.Client19_10.Models.BulkOperationResponseDtoFailedQueueItemDto BulkAddQueueItems(this IQueues operations, UiPath.Web.Client19_10.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This wraps BulkAddQueueItemsAsync and blocks until the whole batch has been sent
                // and the failure report has been received.
                return operations.BulkAddQueueItemsAsync(bulkAddQueueItemsParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Bulk Add Queue Items
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='bulkAddQueueItemsParameters'>
            /// A collection of queue Items
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client19_10.Models.BulkOperationResponseDtoFailedQueueItemDto> BulkAddQueueItemsAsync(this IQueues operations, UiPath.Web.Client19_10.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Unlike the other operations, the parameters argument here has no default, so
                // callers must always pass a collection. The returned body reports the items that
                // failed, and the call does not throw for those failures.
                using (var _result = await operations.BulkAddQueueItemsWithHttpMessagesAsync(bulkAddQueueItemsParameters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // A failure report with no failed items means every item was added. Callers
                    // should check this result instead of relying on an exception.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Set Transaction Result
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Transaction Id
            /// </param>
            /// <param name='setTransactionParameters'>
            /// Transaction result string
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
            /// </param>
            public static void SetTransactionResultById(this IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // There is no body to return, so the blocking form discards the task result and
                // only surfaces exceptions. GetAwaiter().GetResult() rethrows the original
                // exception rather than wrapping it in AggregateException.
                operations.SetTransactionResultByIdAsync(id, setTransactionParameters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Set Transaction Result
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Transaction Id
            /// </param>
            /// <param name='setTransactionParameters'>
            /// Transaction result string
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// OrganiizationUnit access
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
