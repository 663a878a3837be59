using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Setting operations.
    /// </summary>
    public partial interface ISetting
    {
        Task<HttpOperationResponse> UpdateSettingsWithHttpMessagesAsync(BulkCreateOrUpdateSettingsCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
