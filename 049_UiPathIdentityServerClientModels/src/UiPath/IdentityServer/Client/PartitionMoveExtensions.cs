namespace UiPath.IdentityServer.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for PartitionMove.
    /// </summary>
    public static class PartitionMoveExtensions
    {
            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<PropertiesResponse> GetPartitionMigrationPropertiesForDestinationAsync(this IPartitionMove operations, System.Guid partitionId, CancellationToken cancellationToken = default)
            {
                // The null argument is the custom headers dictionary, so this shortcut sends only
                // the headers the underlying operation adds itself. Callers who need extra headers
                // must call the WithHttpMessages method directly.
                using (var _result = await operations.GetPartitionMigrationPropertiesForDestinationWithHttpMessagesAsync(partitionId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read before the using block disposes the HTTP response. It is
                    // already a deserialized PropertiesResponse, so it stays usable after the
                    // response and its content stream are released.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<PropertiesResponse> GetPartitionMigrationPropertiesForSourceAsync(this IPartitionMove operations, System.Guid partitionId, CancellationToken cancellationToken = default)
            {
                // The source and destination each answer this query for their own side. Calling
                // the destination variant does not return the source's view, so a caller comparing
                // both sides must make both calls.
                using (var _result = await operations.GetPartitionMigrationPropertiesForSourceWithHttpMessagesAsync(partitionId, null, cancellationToken).ConfigureAwait(false))
                {
                    // When the service returns no body, this returns null rather than throwing, so
                    // callers should check the result before reading its properties.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<CompatibilityReportResponse> GenerateDataCompatibilityReportOnSourceAsync(this IPartitionMove operations, System.Guid partitionId, CancellationToken cancellationToken = default)
            {
                // The source forwards part of this work to the destination, so the request waits
                // for that internal call. A cancelled token stops only the wait on this client; it
                // does not undo work already started on either deployment.
                using (var _result = await operations.GenerateDataCompatibilityReportOnSourceWithHttpMessagesAsync(partitionId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The report object is returned after disposal, so it must not depend on the
                    // HTTP response staying open.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<CompatibilityReportResponse> GenerateDataCompatibilityReportOnDestinationAsync(this IPartitionMove operations, System.Guid partitionId, CancellationToken cancellationToken = default)
            {
                // This builds only the destination's part of the report. The source variant
                // triggers it internally, so calling both may run the destination step twice.
                using (var _result = await operations.GenerateDataCompatibilityReportOnDestinationWithHttpMessagesAsync(partitionId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returning inside the using block still disposes the response before the
                    // awaiting caller sees the result.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<DataMoveResponse> RunPreMaintenanceDataMoveOnSourceAsync(this IPartitionMove operations, System.Guid partitionId, DataMoveRequest body = default, CancellationToken cancellationToken = default)
            {
                // The body defaults to null and is passed through unchanged. Any handling of a
                // missing DataMoveRequest happens in the underlying operation or on the service,
                // not here.
                using (var _result = await operations.RunPreMaintenanceDataMoveOnSourceWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The DataMoveResponse describes the copy done before maintenance mode. Later
                    // stages reuse the same partitionId, so callers should keep it stable across
                    // the whole move.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<DataMoveResponse> RunPreMaintenanceDataMoveOnDestinationAsync(this IPartitionMove operations, System.Guid partitionId, DataMoveRequest body = default, CancellationToken cancellationToken = default)
            {
                // This is the destination half of the pre-maintenance copy. The source variant
                // reaches the destination on its own, so a direct call here is separate from that
                // internal call.
                using (var _result = await operations.RunPreMaintenanceDataMoveOnDestinationWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The response is disposed once Body has been read, so the connection is
                    // released even when the caller ignores the result.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<MaintenanceModeResponse> StartMaintenanceModeOnSourceAsync(this IPartitionMove operations, System.Guid partitionId, MaintenanceModeRequest body = default, CancellationToken cancellationToken = default)
            {
                // Maintenance mode is started on the source with an optional
                // MaintenanceModeRequest. The source forwards to the destination, so a failure on
                // either side surfaces as an exception from this await.
                using (var _result = await operations.StartMaintenanceModeOnSourceWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Any exception thrown by the awaited call leaves the using block before any
                    // result exists, so there is no response to dispose.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<MaintenanceModeResponse> StartMaintenanceModeOnDestinationAsync(this IPartitionMove operations, System.Guid partitionId, CancellationToken cancellationToken = default)
            {
                // Unlike the source variant, the destination variant takes no request body. Only
                // the partition id and the cancellation token are sent.
                using (var _result = await operations.StartMaintenanceModeOnDestinationWithHttpMessagesAsync(partitionId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The MaintenanceModeResponse is the only thing kept from the HTTP exchange.
                    // Status code and headers are dropped along with the disposed response.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<DataMoveResponse> RunDataMoveOnSourceAsync(this IPartitionMove operations, System.Guid partitionId, DataMoveRequest body = default, CancellationToken cancellationToken = default)
            {
                // This copy runs during maintenance mode, after the pre-maintenance copy. The
                // ordering between stages is not checked on this client.
                using (var _result = await operations.RunDataMoveOnSourceWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is handed back as deserialized, with no checks on its contents.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<DataMoveResponse> RunDataMoveOnDestinationAsync(this IPartitionMove operations, System.Guid partitionId, DataMoveRequest body = default, CancellationToken cancellationToken = default)
            {
                // This is the destination counterpart of the in-maintenance copy. It takes the
                // same optional DataMoveRequest as the source call.
                using (var _result = await operations.RunDataMoveOnDestinationWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The result is returned once the using block ends, so the response is
                    // released before the caller continues.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task FinalizeOnSourceAsync(this IPartitionMove operations, System.Guid partitionId, FinalizeRequest body = default, CancellationToken cancellationToken = default)
            {
                (await operations.FinalizeOnSourceWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task FinalizeOnDestinationAsync(this IPartitionMove operations, System.Guid partitionId, FinalizeRequest body = default, CancellationToken cancellationToken = default)
            {
                (await operations.FinalizeOnDestinationWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RollbackResponse> RollbackMigrationOnSourceAsync(this IPartitionMove operations, System.Guid partitionId, RollbackRequest body = default, CancellationToken cancellationToken = default)
            {
                // Rollback on the source also triggers the destination. Whether it is accepted at
                // a given stage is decided by the service, not by this shortcut.
                using (var _result = await operations.RollbackMigrationOnSourceWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // RollbackResponse may be null when the service sends no content.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RollbackResponse> RollbackMigrationOnDestinationAsync(this IPartitionMove operations, System.Guid partitionId, RollbackRequest body = default, CancellationToken cancellationToken = default)
            {
                // This rolls back only the destination side. The source variant already reaches
                // the destination internally.
                using (var _result = await operations.RollbackMigrationOnDestinationWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Disposal happens after Body is captured, so the returned object remains
                    // valid.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Handled on source. Triggers an internal call to destination
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<DeleteResponse> DeletePartitionFromSourceAsync(this IPartitionMove operations, System.Guid partitionId, DeleteRequest body = default, CancellationToken cancellationToken = default)
            {
                // Deletion is offered only on the source. There is no matching destination method
                // in this class, and the source triggers its own internal call to the destination.
                using (var _result = await operations.DeletePartitionFromSourceWithHttpMessagesAsync(partitionId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The DeleteResponse is read before the HTTP response is released, like every
                    // other method here that returns a value.
                    return _result.Body;
                }
            }
    }
}
