using System.Collections.Generic;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The calls of AuditIngestion, each returning the whole HTTP operation response.
    /// </summary>
    public interface IAuditIngestionAsync : IApiAccessor
    {
        System.Threading.Tasks.Task<HttpOperationResponse> IngestAuditEventWithHttpMessagesAsync(System.Guid? xUiPathInternalAccountId = default(System.Guid?), AuditEventApiDto auditEventApiDto = default(AuditEventApiDto), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
