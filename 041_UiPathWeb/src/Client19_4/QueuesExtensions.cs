namespace UiPath.Web.Client19_4
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Queues.
    /// </summary>
    public static class QueuesExtensions
    {
            /// <summary>
            /// Requests a transaction from a queue.
            /// </summary>
            /// <remarks>
            /// This method requires users or robots to have <b>Create</b> rights over
            /// <b>Transactions</b> Folder
            /// resource. Also note that a queue with the specific name has to exist
            /// in the given Organization Unit.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='startTransactionParameters'>
            /// Request parameters for transaction operation.
            /// </param>
            public static UiPath.Web.Client19_4.Models.QueueItemDto StartTransaction(this IQueues operations, UiPath.Web.Client19_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client19_4.Models.StartTransactionParameters))
            {
                // Blocks the calling thread until the asynchronous call finishes.
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException, so callers of the blocking and asynchronous forms
                // catch the same exception types. The awaited call uses ConfigureAwait(false), so
                // it does not need to resume on the caller's synchronization context, which keeps
                // this blocking wait from deadlocking a UI or ASP.NET thread.
                return operations.StartTransactionAsync(startTransactionParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Requests a transaction from a queue.
            /// </summary>
            /// <remarks>
            /// This method requires users or robots to have <b>Create</b> rights over
            /// <b>Transactions</b> Folder
            /// resource. Also note that a queue with the specific name has to exist
            /// in the given Organization Unit.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='startTransactionParameters'>
            /// Request parameters for transaction operation.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client19_4.Models.QueueItemDto> StartTransactionAsync(this IQueues operations, UiPath.Web.Client19_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client19_4.Models.StartTransactionParameters), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The null argument sends no extra request headers. The response wrapper is
                // disposed once the body has been read, which releases the HTTP request and
                // response messages. The deserialized body is returned after disposal, so it stays
                // usable. ConfigureAwait(false) keeps the continuation off the caller's context;
                // the blocking wrappers rely on this.
                using (var _result = await operations.StartTransactionWithHttpMessagesAsync(startTransactionParameters, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is whatever the generated layer deserialized. If the server returns
                    // no content, for example when the queue currently has no transaction to hand
                    // out, this may be null, so callers should check the result before using it.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Add a new queue item.
            /// </summary>
            /// <remarks>
            /// This method requires users or robots to have <b>Create</b> rights over
            /// <b>Queue Items</b> Folder
            /// resource. Also note that a queue with the specific name has to exist
            /// in the given Organization Unit.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='queueItemParameters'>
            /// Request parameters for queue item operations.
            /// </param>
            public static UiPath.Web.Client19_4.Models.QueueItemDto AddQueueItem(this IQueues operations, UiPath.Web.Client19_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client19_4.Models.QueueItemParameters))
            {
                // Blocking wrapper over AddQueueItemAsync. Exceptions surface unwrapped, exactly
                // as they do from the asynchronous form.
                return operations.AddQueueItemAsync(queueItemParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Add a new queue item.
            /// </summary>
            /// <remarks>
            /// This method requires users or robots to have <b>Create</b> rights over
            /// <b>Queue Items</b> Folder
            /// resource. Also note that a queue with the specific name has to exist
            /// in the given Organization Unit.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='queueItemParameters'>
            /// Request parameters for queue item operations.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client19_4.Models.QueueItemDto> AddQueueItemAsync(this IQueues operations, UiPath.Web.Client19_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client19_4.Models.QueueItemParameters), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The wrapper is disposed once the body has been taken; only the deserialized item
                // outlives this using block. No custom headers are sent.
                using (var _result = await operations.AddQueueItemWithHttpMessagesAsync(queueItemParameters, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the created queue item as the server reported it.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Bulk add QueueItems in the specified queue
            /// </summary>
            /// <remarks>
            /// Add Queue Items with the given parameters and return the list with Errored
            /// Queue Items. <br><b>Description</b>: The API provides the possibility to
            /// create queue items and add them to an existing queue. in order to create
            /// queue items, the associated Queue should already exist in the system.
            /// Queue items are unique over the Queue name and Reference given as
            /// deduplication basis.<br><br><b>Required
            /// Permissions</b>:<br><b>Requirement is dynamic because of relativity to
            /// parameter</b>: <br>- Queue Items - Create
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='bulkAddQueueItemsParameters'>
            /// Request parameters for queue item operations.
            /// </param>
            public static UiPath.Web.Client19_4.Models.BulkOperationResponseDtoFailedQueueItemDto BulkAddQueueItems(this IQueues operations, UiPath.Web.Client19_4.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters)
            {
                // Unlike the single-item methods, the parameters here have no default value, so
                // every caller must pass them explicitly.
                return operations.BulkAddQueueItemsAsync(bulkAddQueueItemsParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Bulk add QueueItems in the specified queue
            /// </summary>
            /// <remarks>
            /// Add Queue Items with the given parameters and return the list with Errored
            /// Queue Items. <br><b>Description</b>: The API provides the possibility to
            /// create queue items and add them to an existing queue. in order to create
            /// queue items, the associated Queue should already exist in the system.
            /// Queue items are unique over the Queue name and Reference given as
            /// deduplication basis.<br><br><b>Required
            /// Permissions</b>:<br><b>Requirement is dynamic because of relativity to
            /// parameter</b>: <br>- Queue Items - Create
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='bulkAddQueueItemsParameters'>
            /// Request parameters for queue item operations.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client19_4.Models.BulkOperationResponseDtoFailedQueueItemDto> BulkAddQueueItemsAsync(this IQueues operations, UiPath.Web.Client19_4.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The body is the list of items the server failed to add, not the items it
                // created. A response without failures does not throw, so callers must inspect the
                // result to detect partial failure.
                using (var _result = await operations.BulkAddQueueItemsWithHttpMessagesAsync(bulkAddQueueItemsParameters, null, cancellationToken).ConfigureAwait(false))
                {
                    // Rejected items, such as duplicates by queue name and Reference, arrive in
                    // this body rather than as an exception.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Sets the transaction result for a given queue item.
            /// </summary>
            /// <remarks>
            /// This method requires users or robots to have <b>Edit</b> rights over
            /// <b>Transactions</b> Folder
            /// resource. Also note, that the robot key provided as request parameter
            /// has to be the same that was used when transaction was assigned. User token
            /// can be used for status updates independently of the robot that assigned
            /// the transaction.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Queue item id.
            /// </param>
            /// <param name='setTransactionParameters'>
            /// Request parameters for transaction operation.
            /// </param>
            public static void SetTransactionResultById(this IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters))
            {
                // This form has no result to return; it exists only to block until the request
                // completes or throws. The id is a long and is passed through unchanged.
                operations.SetTransactionResultByIdAsync(id, setTransactionParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Sets the transaction result for a given queue item.
            /// </summary>
            /// <remarks>
            /// This method requires users or robots to have <b>Edit</b> rights over
            /// <b>Transactions</b> Folder
            /// resource. Also note, that the robot key provided as request parameter
            /// has to be the same that was used when transaction was assigned. User token
            /// can be used for status updates independently of the robot that assigned
            /// the transaction.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// Queue item id.
            /// </param>
            /// <param name='setTransactionParameters'>
            /// Request parameters for transaction operation.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SetTransactionResultByIdAsync(this IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SetTransactionResultByIdWithHttpMessagesAsync(id, setTransactionParameters, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
