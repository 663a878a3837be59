using Microsoft.Rest;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for ScimUsers.
    /// </summary>
    public static partial class ScimUsersExtensions
    {
            /// <summary>
            /// Creates a user
            /// </summary>
            /// <remarks>
            /// Creates a user in the identity server.   When creating the user, the user will
            /// be able to simultaneously register to its tenants if the flag sendWelcomeEmails
            /// is set to true. Otherwise, another call to the "associate" endpoint must be made
            /// for each tenant.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='createUserCommandSCIM'>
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
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.SCIMUserDTO> CreateUsersAsync(this IScimUsers operations, UiPath.IdentityServer.Client.Models.CreateUserCommandSCIM createUserCommandSCIM = default(UiPath.IdentityServer.Client.Models.CreateUserCommandSCIM), global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
            {
                // Only the response body is returned; status code and headers are dropped.
                // ScimUsers accepts 400 as well as 201 for a create, so a 400 is not thrown there
                // and also arrives here as a returned body. The cast needs the object to implement
                // IScimUsersAsync as well, or it throws InvalidCastException.
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context.
                return (await operations.CreateUsersWithHttpMessagesAsync(createUserCommandSCIM, null, cancellationToken).ConfigureAwait(false)).Body;
            }

            /// <summary>
            /// Deletes a user
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='userId'>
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
            /// <exception cref="ApiException">
            /// Thrown when fails to make API call
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task DeleteUsersAsync(this IScimUsers operations, string userId, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
            {
                // A null userId throws ApiException before any request is sent; an empty string is
                // not rejected here. Nothing is returned, so success is known only by the absence
                // of an exception, and only a 200 status counts as success.
                await operations.DeleteUsersWithHttpMessagesAsync(userId, null, cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// Gets paginated users with filtering support
            /// </summary>
            /// <remarks>
            /// This endpoint is compatible with UiPath Automation Cloud.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filter'>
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
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.SCIMUserFilteredResponse> GetAsync(this IScimUsers operations, string filter = default(string), global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
            {
                // A null filter sends no filter query parameter at all. An empty string is still
                // sent, because only null is checked. Any status other than 200 throws
                // HttpOperationException.
                return (await operations.GetWithHttpMessagesAsync(filter, null, cancellationToken).ConfigureAwait(false)).Body;
            }

            /// <summary>
            /// Gets a user
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='userId'>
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
            /// <exception cref="ApiException">
            /// Thrown when fails to make API call
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.SCIMUserDTO> GetUsersAsync(this IScimUsers operations, string userId, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
            {
                // Both 200 and 400 are accepted by the underlying call, so a 400 comes back here
                // as a returned body rather than an exception. A null userId throws ApiException
                // before any request is sent.
                return (await operations.GetUsersWithHttpMessagesAsync(userId, null, cancellationToken).ConfigureAwait(false)).Body;
            }

            /// <summary>
            /// Updates a user&#39;s email addresses
            /// </summary>
            /// <remarks>
            /// This endpoint only supports changes to externalId, userName and emails.addresses
            /// paths. This endpoint is compatible with UiPath Automation Cloud.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='userId'>
            /// </param>
            /// <param name='updateUserCommandSCIM'>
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
            /// <exception cref="ApiException">
            /// Thrown when fails to make API call
            /// </exception>
            /// <return>
            /// A response object containing the response body and response headers.
            /// </return>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.SCIMUserDTO> UpdateUsersAsync(this IScimUsers operations, string userId, UiPath.IdentityServer.Client.Models.UpdateUserCommandSCIM updateUserCommandSCIM = default(UiPath.IdentityServer.Client.Models.UpdateUserCommandSCIM), global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
            {
                // This is sent as a PATCH. A null updateUserCommandSCIM is passed through
                // unchanged as the request body. As with GetUsersAsync, 200 and 400 both return a
                // body instead of throwing.
                return (await operations.UpdateUsersWithHttpMessagesAsync(userId, updateUserCommandSCIM, null, cancellationToken).ConfigureAwait(false)).Body;
            }

    }
}
