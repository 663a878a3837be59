namespace UiPath.Web.Client20_4
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for TestSupport.
    /// </summary>
    public static class TestSupportExtensions
    {
            /// <summary>
            /// Pauses a system job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void PauseSystemJob(this ITestSupport operations, string jobId)
            {
                // Blocks the calling thread until the request finishes. The async call awaits with
                // ConfigureAwait(false), so its continuation does not need the caller's
                // synchronization context. GetResult rethrows the original exception rather than
                // wrapping it in an AggregateException.
                operations.PauseSystemJobAsync(jobId).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Pauses a system job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task PauseSystemJobAsync(this ITestSupport operations, string jobId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.PauseSystemJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    
            /// <summary>
            /// Resumes a system job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void ResumeSystemJob(this ITestSupport operations, string jobId)
            {
                // Blocking wrapper over ResumeSystemJobAsync. It passes no cancellation token, so
                // the wait cannot be cancelled from here, and any failure surfaces as the original
                // exception.
                operations.ResumeSystemJobAsync(jobId).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Resumes a system job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task ResumeSystemJobAsync(this ITestSupport operations, string jobId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.ResumeSystemJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    
            /// <summary>
            /// Run a system job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void RunSystemJob(this ITestSupport operations, string jobId)
            {
                // Blocking wrapper over RunSystemJobAsync. It returns only after the server has
                // answered the request, and it does not wait for the job itself to finish.
                operations.RunSystemJobAsync(jobId).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Run a system job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task RunSystemJobAsync(this ITestSupport operations, string jobId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.RunSystemJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    
            /// <summary>
            /// Run a user job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void RunUserJob(this ITestSupport operations, string jobId)
            {
                // Blocking wrapper over RunUserJobAsync, with no cancellation token. Errors from
                // the HTTP call are rethrown unchanged to the caller.
                operations.RunUserJobAsync(jobId).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Run a user job.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task RunUserJobAsync(this ITestSupport operations, string jobId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.RunUserJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    
            /// <summary>
            /// Send a notification to a user
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static long? SendPlainNotificationDeffered(this ITestSupport operations, string message, long userId)
            {
                // Blocking wrapper that returns the deserialized response body. The result is
                // nullable, so callers must handle null as well as a numeric value.
                return operations.SendPlainNotificationDefferedAsync(message, userId).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Send a notification to a user
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<long?> SendPlainNotificationDefferedAsync(this ITestSupport operations, string message, long userId, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response wrapper is disposed when this block exits, which releases the
                // underlying HTTP request and response. Only the already deserialized Body is
                // carried out of the block.
                using (var _result = await operations.SendPlainNotificationDefferedWithHttpMessagesAsync(message, userId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read before disposal. Its type is long?, so a null is passed through
                    // to the caller as is.
                    return _result.Body;
                }
            }
    
            /// <summary>
            /// Run background tasks for the given service instance
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static int? RunBackgroundTasksForServiceInstanceId(this ITestSupport operations, System.Guid serviceInstanceId, string backgroundTaskQueue = default(string))
            {
                // Blocking wrapper. A null backgroundTaskQueue is forwarded unchanged to the HTTP
                // call, and how null is treated is decided there.
                return operations.RunBackgroundTasksForServiceInstanceIdAsync(serviceInstanceId, backgroundTaskQueue).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Run background tasks for the given service instance
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<int?> RunBackgroundTasksForServiceInstanceIdAsync(this ITestSupport operations, System.Guid serviceInstanceId, string backgroundTaskQueue = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null for custom headers sends only the default headers. Disposing the
                // wrapper frees the HTTP message objects once the body has been read.
                using (var _result = await operations.RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(serviceInstanceId, backgroundTaskQueue, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is int?, and a null value is returned to the caller without change.
                    return _result.Body;
                }
            }
    
    }
}
