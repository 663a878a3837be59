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
    /// RobotProperties operations.
    /// </summary>
    public partial class RobotProperties : IServiceOperations<IdentityServerApi>, IRobotProperties
    {
        public RobotProperties(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public async Task<HttpOperationResponse> CreateRobotPropertiesWithHttpMessagesAsync(RobotClientSecretCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Post, "api/RobotProperties", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> DeleteRobotPropertiesWithHttpMessagesAsync(RobotPropertiesBulkDeleteCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Post, "api/RobotProperties/BulkDelete", body, customHeaders, cancellationToken).ConfigureAwait(false);
    }
}
