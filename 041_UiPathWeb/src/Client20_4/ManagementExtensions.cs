using Microsoft.Rest;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Web.Client20_4;

namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;

    /// <summary>
    /// Extension methods for Management.
    /// </summary>
    public static partial class ManagementExtensions
    {
            /// <summary>
            /// Get a list of tables
            /// </summary>
            /// <remarks>
            /// This method returns a detailed list of of table slots used by production bots.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static System.Collections.Generic.IList<UiPath.Web.Client20_10.Models.TableDto> GetTables(this IManagement operations)
            {
                // Blocks the calling thread until the request finishes. The async call uses
                // ConfigureAwait(false), so its continuation does not need the caller's
                // synchronization context to finish.
                return operations.GetTablesAsync().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get a list of tables
            /// </summary>
            /// <remarks>
            /// This method returns a detailed list of of table slots used by production bots.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<System.Collections.Generic.IList<UiPath.Web.Client20_10.Models.TableDto>> GetTablesAsync(this IManagement operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null passes no custom headers. The using block disposes the HTTP response
                // wrapper once the deserialized body is taken out, so the returned list does not
                // depend on the response staying open.
                using (var _result = await operations.GetTablesWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before disposal, so callers get the parsed table list even
                    // though the response is released on return.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get Tool version
            /// </summary>
            /// <remarks>
            /// This method returns the invariant version of the Tool
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static UiPath.Web.Client20_10.Models.ToolVersionDto GetToolVersion(this IManagement operations)
            {
                // Sync wrapper over GetToolVersionAsync. Any exception from the request surfaces
                // here directly rather than wrapped in an AggregateException, because GetResult is
                // used.
                return operations.GetToolVersionAsync().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get Tool version
            /// </summary>
            /// <remarks>
            /// This method returns the invariant version of the Tool
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<UiPath.Web.Client20_10.Models.ToolVersionDto> GetToolVersionAsync(this IManagement operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response wrapper is disposed right after its body is read, as in
                // GetTablesAsync. Null means no extra request headers.
                using (var _result = await operations.GetToolVersionWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

    }
}
