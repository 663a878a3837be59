namespace UiPath.Web.Client18_4
{
    using Microsoft.Rest;
    using Models;

    /// <summary>
    /// Extension methods for Queues.
    /// </summary>
    public static class QueuesExtensions
    {
            /// <summary>
            /// Used by TakeNextTransaction activity to fetch next transaction from the queue
            /// </summary>
            /// <remarks>
            /// Tags: Queues
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='startTransactionParameters'>
            /// The names of queues from which the transactions will be taken and lock for transactions being
            /// processed
            /// </param>
            public static UiPath.Web.Client18_4.Models.QueueItemDto StartTransaction(this UiPath.Web.Client18_4.IQueues operations, UiPath.Web.Client18_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client18_4.Models.StartTransactionParameters))
            {
                // Blocks the calling thread until the asynchronous call finishes;
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException. Safe to call from a context with a synchronization
                // context only because the async path uses ConfigureAwait(false) throughout this
                // method.
                return operations.StartTransactionAsync(startTransactionParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Used by TakeNextTransaction activity to fetch next transaction from the queue
            /// </summary>
            /// <remarks>
            /// Tags: Queues
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='startTransactionParameters'>
            /// The names of queues from which the transactions will be taken and lock for transactions being
            /// processed
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client18_4.Models.QueueItemDto> StartTransactionAsync(this UiPath.Web.Client18_4.IQueues operations, UiPath.Web.Client18_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client18_4.Models.StartTransactionParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context, which the blocking StartTransaction wrapper relies on to avoid a
                // deadlock. Passing null for custom headers sends the request with the client's
                // default headers only.
                using (var _result = await operations.StartTransactionWithHttpMessagesAsync(startTransactionParameters, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response, so the
                    // returned item stays usable while the underlying HTTP request and response
                    // messages are released. The body may be null when the server has no item to
                    // hand out.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Adds transaction to queue
            /// </summary>
            /// <remarks>
            /// Tags: Queues
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='queueItemParameters'>
            /// The details about transaction that should be added to queue
            /// </param>
            public static UiPath.Web.Client18_4.Models.QueueItemDto AddQueueItem(this UiPath.Web.Client18_4.IQueues operations, UiPath.Web.Client18_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client18_4.Models.QueueItemParameters))
            {
                // Same blocking pattern as StartTransaction: the thread waits for
                // AddQueueItemAsync and any exception surfaces unwrapped. A null
                // queueItemParameters is passed through as given.
                return operations.AddQueueItemAsync(queueItemParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Adds transaction to queue
            /// </summary>
            /// <remarks>
            /// Tags: Queues
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='queueItemParameters'>
            /// The details about transaction that should be added to queue
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client18_4.Models.QueueItemDto> AddQueueItemAsync(this UiPath.Web.Client18_4.IQueues operations, UiPath.Web.Client18_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client18_4.Models.QueueItemParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The operation result wraps disposable HTTP messages, so it is scoped in a using
                // block; cancelling the token aborts the request and surfaces as an exception, not
                // a null result.
                using (var _result = await operations.AddQueueItemWithHttpMessagesAsync(queueItemParameters, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized item is returned; status code and headers are dropped
                    // along with the disposed result.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Used by SetTransactionStatus activity to set transaction status
            /// </summary>
            /// <remarks>
            /// Tags: Queues
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// </param>
            /// <param name='setTransactionParameters'>
            /// </param>
            public static void SetTransactionResultById(this UiPath.Web.Client18_4.IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters))
            {
                // Nothing is returned, so success is signalled only by the absence of an
                // exception. The id identifies the transaction whose result is being recorded; it
                // is sent unchanged, with no range check here.
                operations.SetTransactionResultByIdAsync(id, setTransactionParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Used by SetTransactionStatus activity to set transaction status
            /// </summary>
            /// <remarks>
            /// Tags: Queues
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='id'>
            /// </param>
            /// <param name='setTransactionParameters'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SetTransactionResultByIdAsync(this UiPath.Web.Client18_4.IQueues operations, long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.SetTransactionResultByIdWithHttpMessagesAsync(id, setTransactionParameters, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
