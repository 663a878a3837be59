using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// User operations.
    /// </summary>
    public partial interface IUser
    {
        Task<HttpOperationResponse<IdentityResult>> CreateUserWithHttpMessagesAsync(CreateUserCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<IdentityResult>> UpdateWithHttpMessagesAsync(System.Guid userId, UpdateUserCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteWithHttpMessagesAsync(System.Guid userId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> BulkDeleteWithHttpMessagesAsync(BulkSoftDeleteCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<IdentityResult>> ChangePasswordWithHttpMessagesAsync(System.Guid userId, ChangeUserPasswordCommand body = default, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);
    }
}
