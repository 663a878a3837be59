using System.Collections.Generic;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The calls of ScimUsers, each returning the whole HTTP operation response.
    /// </summary>
    public interface IScimUsersAsync : IApiAccessor
    {
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserDTO>> CreateUsersWithHttpMessagesAsync(UiPath.IdentityServer.Client.Models.CreateUserCommandSCIM createUserCommandSCIM = default(UiPath.IdentityServer.Client.Models.CreateUserCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> DeleteUsersWithHttpMessagesAsync(string userId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserFilteredResponse>> GetWithHttpMessagesAsync(string filter = default(string), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserDTO>> GetUsersWithHttpMessagesAsync(string userId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.IdentityServer.Client.Models.SCIMUserDTO>> UpdateUsersWithHttpMessagesAsync(string userId, UiPath.IdentityServer.Client.Models.UpdateUserCommandSCIM updateUserCommandSCIM = default(UiPath.IdentityServer.Client.Models.UpdateUserCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default);
    }
}
