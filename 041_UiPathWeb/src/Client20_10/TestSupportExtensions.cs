namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for TestSupport.
    /// </summary>
    public static class TestSupportExtensions
    {
            /// <summary>
            /// BackgroundTasks are enqueued. The backend returns the number of enqueued tasks
            /// </summary>
            /// <remarks>
            /// jobs:testsupport:enqueuebackgroundtasks
            /// Use this action to enqueue a background task for processing
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='handlerName'>
            /// </param>
            /// <param name='tenantId'>
            /// </param>
            /// <param name='backgroundTaskQueue'>
            /// Possible values include: 'Cron', 'Network', 'Invoices', 'Timers', 'Typed'
            /// </param>
            /// <param name='argsJson'>
            /// </param>
            public static long? EnqueueBackgroundTasks(this ITestSupport operations, string handlerName = default(string), int? tenantId = default(int?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), string argsJson = default(string))
            {
                // Blocks the calling thread until the asynchronous call finishes.
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException. On a thread with a single-threaded synchronization
                // context this stays free of deadlock only because the async path uses
                // ConfigureAwait(false).
                return operations.EnqueueBackgroundTasksAsync(handlerName, tenantId, backgroundTaskQueue, argsJson).GetAwaiter().GetResult();
            }

            /// <summary>
            /// BackgroundTasks are enqueued. The backend returns the number of enqueued tasks
            /// </summary>
            /// <remarks>
            /// jobs:testsupport:enqueuebackgroundtasks
            /// Use this action to enqueue a background task for processing
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='handlerName'>
            /// </param>
            /// <param name='tenantId'>
            /// </param>
            /// <param name='backgroundTaskQueue'>
            /// Possible values include: 'Cron', 'Network', 'Invoices', 'Timers', 'Typed'
            /// </param>
            /// <param name='argsJson'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<long?> EnqueueBackgroundTasksAsync(this ITestSupport operations, string handlerName = default(string), int? tenantId = default(int?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), string argsJson = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) lets the continuation run on any thread pool thread, which
                // keeps the blocking wrapper above from deadlocking. The using block disposes the
                // HTTP response once the body is read; the deserialized Body stays valid after
                // disposal. Null arguments are passed through unchanged, and the WithHttpMessages
                // call decides whether they are sent or left out.
                using (var _result = await operations.EnqueueBackgroundTasksWithHttpMessagesAsync(handlerName, tenantId, backgroundTaskQueue, argsJson, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is nullable. A null here means the response carried no count, not that
                    // zero tasks were enqueued, so callers must treat null and 0 as different
                    // cases.
                    return _result.Body;
                }
            }

        /// <summary>
        /// Use this action to pause the system jobs execution
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        public static void PauseSystemJob(this ITestSupport operations, string jobId = default(string))
        {
            // The synchronous form returns nothing. Any failure reported by the server surfaces
            // only as an exception thrown from this call.
            operations.PauseSystemJobAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Use this action to pause the system jobs execution
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task PauseSystemJobAsync(this ITestSupport operations, string jobId = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.PauseSystemJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='tenantId'>
        /// </param>
        /// <param name='userId'>
        /// </param>
        /// <param name='roleId'>
        /// </param>
        public static void ClearPermissionsCache(this ITestSupport operations, int? tenantId = default(int?), long? userId = default(long?), int? roleId = default(int?))
        {
            // All three identifiers are optional and pass through as null when left out. What
            // scope of cache gets cleared for a given mix of nulls is decided by the server, not
            // by this client.
            operations.ClearPermissionsCacheAsync(tenantId, userId, roleId).GetAwaiter().GetResult();
        }

        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='tenantId'>
        /// </param>
        /// <param name='userId'>
        /// </param>
        /// <param name='roleId'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task ClearPermissionsCacheAsync(this ITestSupport operations, int? tenantId = default(int?), long? userId = default(long?), int? roleId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.ClearPermissionsCacheWithHttpMessagesAsync(tenantId, userId, roleId, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Avaliable for testing purpose to force the execution of a scheduled task
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        public static void RunSystemJob(this ITestSupport operations, string jobId = default(string))
        {
            // This blocks until the server has answered the request. The shown code does not say
            // whether the job itself has finished by then.
            operations.RunSystemJobAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Avaliable for testing purpose to force the execution of a scheduled task
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task RunSystemJobAsync(this ITestSupport operations, string jobId = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.RunSystemJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Avaliable for testing purpose to force the execution of a user scheduled task.
        /// Enabled tenant-wide to perform testing on test tenants, along with non-test tenants
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        public static void RunUserJob(this ITestSupport operations, string jobId = default(string))
        {
            // This is the user-job counterpart of RunSystemJob and follows the same blocking
            // behavior.
            operations.RunUserJobAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Avaliable for testing purpose to force the execution of a user scheduled task.
        /// Enabled tenant-wide to perform testing on test tenants, along with non-test tenants
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task RunUserJobAsync(this ITestSupport operations, string jobId = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.RunUserJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Runs the background process and returns the number of BackgroundTasks processed.
        /// Notes: Only run when BackgroundTasks are enabled. Otherwise it will throw an Exception
        /// </summary>
        /// <remarks>
        /// jobs:testsupport:runbackgroundtasks
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='serviceInstanceId'>
        /// </param>
        /// <param name='backgroundTaskQueue'>
        /// Possible values include: 'Cron', 'Network', 'Invoices', 'Timers', 'Typed'
        /// </param>
        public static int? RunBackgroundTasksForServiceInstanceId(this ITestSupport operations, System.Guid? serviceInstanceId = default(System.Guid?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?))
        {
            // Blocks until the server responds. When background tasks are disabled, the
            // server-side exception named in the summary is rethrown here as it is.
            return operations.RunBackgroundTasksForServiceInstanceIdAsync(serviceInstanceId, backgroundTaskQueue).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the background process and returns the number of BackgroundTasks processed.
        /// Notes: Only run when BackgroundTasks are enabled. Otherwise it will throw an Exception
        /// </summary>
        /// <remarks>
        /// jobs:testsupport:runbackgroundtasks
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='serviceInstanceId'>
        /// </param>
        /// <param name='backgroundTaskQueue'>
        /// Possible values include: 'Cron', 'Network', 'Invoices', 'Timers', 'Typed'
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<int?> RunBackgroundTasksForServiceInstanceIdAsync(this ITestSupport operations, System.Guid? serviceInstanceId = default(System.Guid?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // The response is disposed after Body is read. A null serviceInstanceId or queue is
            // passed through unchanged, so the server picks how to scope the run.
            using (var _result = await operations.RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(serviceInstanceId, backgroundTaskQueue, null, cancellationToken).ConfigureAwait(false))
            {
                // Nullable count of processed tasks. Null means no value came back, which is not
                // the same as 0.
                return _result.Body;
            }
        }

        /// <summary>
        /// Sends a test Notification
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='message'>
        /// </param>
        /// <param name='userId'>
        /// </param>
        public static long? SendPlainNotificationDeffered(this ITestSupport operations, string message = default(string), long? userId = default(long?))
        {
            // The method name is kept exactly as spelled because it must match the interface
            // member it calls. The long? value it returns comes straight from the response body.
            return operations.SendPlainNotificationDefferedAsync(message, userId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends a test Notification
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='message'>
        /// </param>
        /// <param name='userId'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<long?> SendPlainNotificationDefferedAsync(this ITestSupport operations, string message = default(string), long? userId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // The response is disposed after Body is read; only the deserialized value reaches the
            // caller.
            using (var _result = await operations.SendPlainNotificationDefferedWithHttpMessagesAsync(message, userId, null, cancellationToken).ConfigureAwait(false))
            {
                // May be null when the response carries no value.
                return _result.Body;
            }
        }

        /// <summary>
        /// Use this action to resume the system jobs execution
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        public static void ResumeSystemJob(this ITestSupport operations, string jobId = default(string))
        {
            // This reverses PauseSystemJob for the same jobId and blocks until the server
            // responds.
            operations.ResumeSystemJobAsync(jobId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Use this action to resume the system jobs execution
        /// </summary>
        /// <remarks>
        /// jobs:testsupport
        /// </remarks>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='jobId'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task ResumeSystemJobAsync(this ITestSupport operations, string jobId = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.ResumeSystemJobWithHttpMessagesAsync(jobId, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

    }
}
