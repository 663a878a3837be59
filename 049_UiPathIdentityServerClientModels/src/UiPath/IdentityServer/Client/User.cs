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
    /// User operations.
    /// </summary>
    public partial class User : IServiceOperations<IdentityServerApi>, IUser
    {
        public User(IdentityServerApi client)
        {
            Client = client;
        }

        public IdentityServerApi Client { get; private set; }

        public Task<HttpOperationResponse<IdentityResult>> CreateUserWithHttpMessagesAsync(CreateUserCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IdentityResult>(HttpMethod.Post, "api/User", body, customHeaders, cancellationToken);

        public Task<HttpOperationResponse<IdentityResult>> UpdateWithHttpMessagesAsync(System.Guid userId, UpdateUserCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IdentityResult>(HttpMethod.Put, $"api/User/{userId}", body, customHeaders, cancellationToken);

        public async Task<HttpOperationResponse> DeleteWithHttpMessagesAsync(System.Guid userId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Delete, $"api/User/{userId}", null, customHeaders, cancellationToken).ConfigureAwait(false);

        public async Task<HttpOperationResponse> BulkDeleteWithHttpMessagesAsync(BulkSoftDeleteCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => await Client.InvokeAsync<object>(HttpMethod.Post, "api/User/BulkDelete", body, customHeaders, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<IdentityResult>> ChangePasswordWithHttpMessagesAsync(System.Guid userId, ChangeUserPasswordCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => Client.InvokeAsync<IdentityResult>(HttpMethod.Post, $"api/User/{userId}/ChangePassword", body, customHeaders, cancellationToken);
    }
}
