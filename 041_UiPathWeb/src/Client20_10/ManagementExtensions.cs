namespace UiPath.Web.Client20_10
{
    using Models;
    using Microsoft.Rest;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Management.
    /// </summary>
    public static class ManagementExtensions
    {
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<BackgroundTasksDescriptorDto> GetBackgroundTasksDescriptors(this IManagement operations, int? tenantId = default(int?))
            {
                // Blocks the calling thread until the request completes. Because the async path
                // uses ConfigureAwait(false), this does not need the caller's synchronization
                // context to resume, so blocking on it here does not deadlock on a UI or ASP.NET
                // context.
                return operations.GetBackgroundTasksDescriptorsAsync(tenantId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<BackgroundTasksDescriptorDto>> GetBackgroundTasksDescriptorsAsync(this IManagement operations, int? tenantId = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null for the custom headers sends only the client's default headers. A
                // null tenantId is passed through unchanged, which leaves the tenant choice to the
                // generated operation.
                using (var _result = await operations.GetBackgroundTasksDescriptorsWithHttpMessagesAsync(tenantId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body is kept. The using block disposes the HTTP
                    // response once the body has been read, so status codes and headers are
                    // unavailable to the caller.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static OptionalServiceTablesDto GetOptionalServiceTables(this IManagement operations, OptionalServiceName? optionalServiceName = default(OptionalServiceName?))
            {
                // Synchronous wrapper with the same blocking behaviour as the other wrappers. A
                // null optionalServiceName is forwarded as is and is not replaced with a default
                // service.
                return operations.GetOptionalServiceTablesAsync(optionalServiceName).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<OptionalServiceTablesDto> GetOptionalServiceTablesAsync(this IManagement operations, OptionalServiceName? optionalServiceName = default(OptionalServiceName?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // No cancellation token reaches here from the blocking overload, so only async
                // callers can cancel this request.
                using (var _result = await operations.GetOptionalServiceTablesWithHttpMessagesAsync(optionalServiceName, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<TableDto> GetTables(this IManagement operations)
            {
                // Takes no parameters beyond the operations group, so every call fetches the full
                // table list.
                return operations.GetTablesAsync().GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<TableDto>> GetTablesAsync(this IManagement operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Disposing the result after returning the body is safe only because the body has
                // already been deserialized into a separate object.
                using (var _result = await operations.GetTablesWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static ToolVersionDto GetToolVersion(this IManagement operations)
            {
                return operations.GetToolVersionAsync().GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ToolVersionDto> GetToolVersionAsync(this IManagement operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                using (var _result = await operations.GetToolVersionWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

    }
}
