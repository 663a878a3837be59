using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;
using static System.Uri;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Setting operations.
    /// </summary>
    public partial class Setting : IServiceOperations<IdentityServerApi>, ISetting
    {
        public Setting(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public async Task<HttpOperationResponse> UpdateSettingsWithHttpMessagesAsync(BulkCreateOrUpdateSettingsCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Put, "api/Setting", body, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
