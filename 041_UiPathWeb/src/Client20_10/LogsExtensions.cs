namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Logs.
    /// </summary>
    public static class LogsExtensions
    {
            /// <remarks>
            /// Submits the logs for the robot
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void Post(this ILogs operations, object body = default(object))
            {
                // Blocks until the upload completes. It depends on PostAsync awaiting with
                // ConfigureAwait(false), so the continuation never needs the blocked context. Any
                // failure surfaces as the original exception, not an AggregateException.
                operations.PostAsync(body).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Submits the logs for the robot
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task PostAsync(this ILogs operations, object body = default(object), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.PostWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Submit Log
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void SubmitLogs(this ILogs operations, IList<string> body = default(IList<string>))
            {
                // Blocking wrapper over SubmitLogsAsync. The response carries no body, so the
                // awaited result is disposed at once and nothing is returned. A null list is
                // passed through unchanged.
                operations.SubmitLogsAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Submit Log
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task SubmitLogsAsync(this ILogs operations, IList<string> body = default(IList<string>), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SubmitLogsWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
