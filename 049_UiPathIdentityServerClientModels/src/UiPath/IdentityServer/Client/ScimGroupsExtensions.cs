using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for ScimGroups.
    /// </summary>
    public static class ScimGroupsExtensions
    {
            /// <summary>
            /// Create user group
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
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<SCIMGroupDTO> CreateGroupsAsync(this IScimGroups operations, CreateGroupCommandSCIM createGroupCommandSCIM = default(CreateGroupCommandSCIM), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The cast assumes the implementation also implements IScimGroupsAsync. Only the
                // body is returned, so a 400 response comes back as a SCIMGroupDTO built from the
                // error body, and headers and status are lost.
                return (await operations.CreateGroupsWithHttpMessagesAsync(createGroupCommandSCIM, null, cancellationToken).ConfigureAwait(false)).Body;
            }

            /// <summary>
            /// Delete user group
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
            public static async System.Threading.Tasks.Task DeleteGroupAsync(this IScimGroups operations, string groupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The cast assumes IScimGroupsAsync is also implemented. A null groupId throws
                // ApiException before any request is made.
                await operations.DeleteGroupWithHttpMessagesAsync(groupId, null, cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// Get user groups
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
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<SCIMGroupFilteredResponse> GetAsync(this IScimGroups operations, string excludedAttributes = default(string), string filter = default(string), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Passing null for either argument leaves that query parameter out of the request.
                return (await operations.GetWithHttpMessagesAsync(excludedAttributes, filter, null, cancellationToken).ConfigureAwait(false)).Body;
            }

            /// <summary>
            /// Get user group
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
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<SCIMGroupDTO> GetGroupsAsync(this IScimGroups operations, string groupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // 400 is an accepted status, so it does not throw; the caller gets the body as a
                // SCIMGroupDTO.
                return (await operations.GetGroupsWithHttpMessagesAsync(groupId, null, cancellationToken).ConfigureAwait(false)).Body;
            }

            /// <summary>
            /// Update user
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
            public static async System.Threading.Tasks.Task UpdateGroupAsync(this IScimGroups operations, string groupId, UpdateUserCommandSCIM updateUserCommandSCIM = default(UpdateUserCommandSCIM), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The cast assumes IScimGroupsAsync is also implemented. The body type is
                // UpdateUserCommandSCIM although the target is a group; it is sent as given.
                await operations.UpdateGroupWithHttpMessagesAsync(groupId, updateUserCommandSCIM, null, cancellationToken).ConfigureAwait(false);
            }

    }
}
