using Microsoft.Rest;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Web.Client20_4
{
    /// <summary>
    /// Extension methods for Logs.
    /// </summary>
    public static class LogsExtensions
    {
            /// <summary>
            /// Helper method for Post
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='message'>
            /// </param>
            public static void Post(this ILogs operations, object message)
            {
                // Blocks until the message has been sent. Nothing is returned, so a failure is
                // only visible as an exception thrown here.
                operations.PostAsync(message).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Helper method for Post
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='message'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task PostAsync(this ILogs operations, object message, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.PostWithHttpMessagesAsync(message, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Helper method for SubmitLogs
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='logEntries'>
            /// </param>
            public static void SubmitLogs(this ILogs operations, IList<string> logEntries)
            {
                // Blocks until the whole batch has been submitted in a single call. The list is
                // passed through as-is; this helper does not check for an empty or null list or
                // split it into smaller batches.
                operations.SubmitLogsAsync(logEntries).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Helper method for SubmitLogs
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='logEntries'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SubmitLogsAsync(this ILogs operations, IList<string> logEntries, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SubmitLogsWithHttpMessagesAsync(logEntries, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
