using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for AuditIngestion.
    /// </summary>
    public static class AuditIngestionExtensions
    {
            /// <summary>
            /// Ingest Audit Events
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// <exception cref="Microsoft.Rest.HttpOperationException">
            /// Thrown when the operation returned an invalid status code
            /// </exception>
            /// <exception cref="Microsoft.Rest.SerializationException">
            /// Thrown when unable to deserialize the response
            /// </exception>
            public static async System.Threading.Tasks.Task IngestAuditEventAsync(this IAuditIngestion operations, System.Guid? xUiPathInternalAccountId = default(System.Guid?), AuditEventApiDto auditEventApiDto = default(AuditEventApiDto), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The cast assumes every IAuditIngestion also implements IAuditIngestionAsync; any
                // other implementation fails here with an InvalidCastException before a request is
                // sent. No custom headers are passed.
                await operations.IngestAuditEventWithHttpMessagesAsync(xUiPathInternalAccountId, auditEventApiDto, null, cancellationToken).ConfigureAwait(false);
            }

    }
}
