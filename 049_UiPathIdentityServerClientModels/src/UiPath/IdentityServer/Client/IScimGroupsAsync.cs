using System.Collections.Generic;
using Microsoft.Rest;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The calls of ScimGroups, each returning the whole HTTP operation response.
    /// </summary>
    public interface IScimGroupsAsync : IApiAccessor
    {
        System.Threading.Tasks.Task<HttpOperationResponse<SCIMGroupDTO>> CreateGroupsWithHttpMessagesAsync(CreateGroupCommandSCIM createGroupCommandSCIM = default(CreateGroupCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<HttpOperationResponse> DeleteGroupWithHttpMessagesAsync(string groupId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<HttpOperationResponse<SCIMGroupFilteredResponse>> GetWithHttpMessagesAsync(string excludedAttributes = default(string), string filter = default(string), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<HttpOperationResponse<SCIMGroupDTO>> GetGroupsWithHttpMessagesAsync(string groupId, Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<HttpOperationResponse> UpdateGroupWithHttpMessagesAsync(string groupId, UpdateUserCommandSCIM updateUserCommandSCIM = default(UpdateUserCommandSCIM), Dictionary<string, List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
