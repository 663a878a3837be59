namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Media.
    /// </summary>
    public static class MediaExtensions
    {
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            public static void DeleteFile(this IMedia operations, System.Guid? key = default(System.Guid?))
            {
                // The blocking form waits on the async call with GetAwaiter().GetResult(), so an
                // HttpOperationException surfaces directly rather than wrapped in an
                // AggregateException.
                operations.DeleteFileAsync(key).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            public static async Task DeleteFileAsync(this IMedia operations, System.Guid? key = default(System.Guid?), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.DeleteFileWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            public static System.IO.Stream DownloadFile(this IMedia operations, System.Guid? key = default(System.Guid?))
            {
                // Same blocking pattern; the stream returned still belongs to the caller.
                return operations.DownloadFileAsync(key).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            public static async Task<System.IO.Stream> DownloadFileAsync(this IMedia operations, System.Guid? key = default(System.Guid?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is not wrapped in using here, because disposing it would also
                // dispose the body stream handed back to the caller; the caller owns the returned
                // stream and must dispose it.
                var _result = await operations.DownloadFileWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false);
                // Only the request message is released now, so its content is freed while the
                // response body stays open for reading.
                _result.Request.Dispose();
                return _result.Body;
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            public static UiPath.Web.Client20_10.Models.MediaFileDto UploadFile(this IMedia operations, System.IO.Stream file)
            {
                // The upload stream is passed through as given; this method neither rewinds nor
                // disposes it.
                return operations.UploadFileAsync(file).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            public static async Task<UiPath.Web.Client20_10.Models.MediaFileDto> UploadFileAsync(this IMedia operations, System.IO.Stream file, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Disposing the whole response is fine here because the body is already a
                // deserialized MediaFileDto, not a live stream.
                using (var _result = await operations.UploadFileWithHttpMessagesAsync(file, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }
    }
}
