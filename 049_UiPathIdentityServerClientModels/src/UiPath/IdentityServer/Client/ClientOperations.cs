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
    /// Client operations.
    /// </summary>
    public partial class ClientOperations : IServiceOperations<IdentityServerApi>, IClientOperations
    {
        public ClientOperations(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<IDictionary<string, object>>> GetWellKnownClientsWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IDictionary<string, object>>(HttpMethod.Get, "api/Client/WellKnownClients", null, customHeaders, cancellationToken);
    }
}
