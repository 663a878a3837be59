namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for BlobFileAccess.
    /// </summary>
    public static class BlobFileAccessExtensions
    {
            /// <summary>
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='t'>
            /// </param>
            /// <param name='r'>
            /// </param>
            /// <param name='s'>
            /// </param>
            public static System.IO.Stream Get(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string))
            {
                // Blocks the calling thread until the download finishes. GetAwaiter().GetResult()
                // rethrows the original exception rather than wrapping it in an
                // AggregateException.
                return operations.GetAsync(t, r, s).GetAwaiter().GetResult();
            }

            /// <summary>
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='t'>
            /// </param>
            /// <param name='r'>
            /// </param>
            /// <param name='s'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<System.IO.Stream> GetAsync(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Passing null for custom headers sends only the headers the client adds itself.
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context, so the blocking Get can wait on this task without deadlocking a UI or
                // request thread.
                var _result = await operations.GetWithHttpMessagesAsync(t, r, s, null, cancellationToken).ConfigureAwait(false);
                // Only the request message is disposed here; the response is left alone because
                // the returned Body stream is read from it, and disposing the response would close
                // that stream. The caller owns the stream and must dispose it.
                _result.Request.Dispose();
                return _result.Body;
            }

            /// <summary>
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='t'>
            /// </param>
            /// <param name='r'>
            /// </param>
            /// <param name='s'>
            /// </param>
            public static void Put(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string))
            {
                // Blocks until the upload completes, with no way to cancel it; failures surface as
                // the original exception.
                operations.PutAsync(t, r, s).GetAwaiter().GetResult();
            }

            /// <summary>
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='t'>
            /// </param>
            /// <param name='r'>
            /// </param>
            /// <param name='s'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task PutAsync(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.PutWithHttpMessagesAsync(t, r, s, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
