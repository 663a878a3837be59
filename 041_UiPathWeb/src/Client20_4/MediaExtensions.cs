using Microsoft.Rest;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;

    /// <summary>
    /// Extension methods for Media.
    /// </summary>
    public static partial class MediaExtensions
    {
            /// <summary>
            /// Download file
            /// </summary>
            /// <remarks>
            /// Streaming download
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The media file key
            /// </param>
            public static System.IO.Stream DownloadFile(this IMedia operations, System.Guid key)
            {
                // Blocks until the response headers arrive and the stream is returned. The caller
                // then owns the stream and must dispose it to release the connection.
                return operations.DownloadFileAsync(key).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Download file
            /// </summary>
            /// <remarks>
            /// Streaming download
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The media file key
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<System.IO.Stream> DownloadFileAsync(this IMedia operations, System.Guid key, CancellationToken cancellationToken = default(CancellationToken))
            {
                // No using block here, unlike the other calls. Disposing the response would close
                // the stream that is handed back to the caller.
                var _result = await operations.DownloadFileWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false);
                // Only the request message is released. The response stays open, because its
                // content stream is what the caller reads.
                _result.Request.Dispose();
                // The returned stream is still backed by the live HTTP response. Closing it is the
                // caller's job, and until then the connection is held.
                return _result.Body;
            }

            /// <summary>
            /// Upload file
            /// </summary>
            /// <remarks>
            /// Streaming upload
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='file'>
            /// </param>
            public static UiPath.Web.Client20_10.Models.MediaFileDto UploadFile(this IMedia operations, System.IO.Stream file)
            {
                // Blocks until the upload finishes and the server's file description is parsed.
                // The passed stream stays owned by the caller.
                return operations.UploadFileAsync(file).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Upload file
            /// </summary>
            /// <remarks>
            /// Streaming upload
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='file'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<UiPath.Web.Client20_10.Models.MediaFileDto> UploadFileAsync(this IMedia operations, System.IO.Stream file, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The file stream is sent as the request content. The response wrapper is disposed
                // after the returned MediaFileDto is read from it.
                using (var _result = await operations.UploadFileWithHttpMessagesAsync(file, null, cancellationToken).ConfigureAwait(false))
                {
                    // Read before the using block ends, so the DTO stays usable after the response
                    // is disposed.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Deletes a file
            /// </summary>
            /// <remarks>
            /// It deletes the file, regardless of whether is used or not. Use with caution.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The media file key
            /// </param>
            public static void DeleteFile(this IMedia operations, System.Guid key)
            {
                 // Blocks until the server answers. The file is removed even if it is still
                 // referenced elsewhere, and there is no result to return.
                 operations.DeleteFileAsync(key).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Deletes a file
            /// </summary>
            /// <remarks>
            /// It deletes the file, regardless of whether is used or not. Use with caution.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// The media file key
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task DeleteFileAsync(this IMedia operations, System.Guid key, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.DeleteFileWithHttpMessagesAsync(key, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
