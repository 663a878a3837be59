namespace UiPath.IdentityServer.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for ClientTemplate.
    /// </summary>
    public static class ClientTemplateExtensions
    {
            /// <summary>
            /// Get all Client Templates
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<System.Collections.Generic.IList<UiPath.IdentityServer.Client.Models.ClientTemplateDto>> GetClientTemplatesAsync(this IClientTemplate operations, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Passing null for the custom headers sends only the headers the client itself
                // sets; the HTTP response is disposed when the using block ends, so only the
                // deserialized body leaves this method.
                using (var _result = await operations.GetClientTemplatesWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before disposal, so callers get the template list without
                    // the status code or headers; those are available only through the
                    // WithHttpMessages call.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Generate a Client from a Template
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.ClientDto> CreateClientFromTemplateAsync(this IClientTemplate operations, UiPath.IdentityServer.Client.Models.CreateClientFromTemplateCommand body = default(UiPath.IdentityServer.Client.Models.CreateClientFromTemplateCommand), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // A body left at its default of null is still forwarded, so whether an empty
                // request is accepted is decided by the underlying operation and the server, not
                // here.
                using (var _result = await operations.CreateClientFromTemplateWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The created client is returned after the response is released; if the call
                    // fails, the exception is thrown from the await and nothing is returned.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get a Client
            /// </summary>
            /// <remarks>
            /// Get a Client for a partition with a specified client identifier
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.ClientDto> GetClientAsync(this IClientTemplate operations, System.Guid partitionGlobalId, string clientId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Both the partition and the client identifier select the client, so the same
                // clientId in another partition names a different client.
                using (var _result = await operations.GetClientWithHttpMessagesAsync(partitionGlobalId, clientId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the client body is kept; the response object that carried it is
                    // disposed on return.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Delete a Client
            /// </summary>
            /// <remarks>
            /// Delete a Client with a specified identifier from a partition
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteClientAsync(this IClientTemplate operations, System.Guid partitionGlobalId, string clientId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.DeleteClientWithHttpMessagesAsync(partitionGlobalId, clientId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Update a Client
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.ClientDto> UpdateClientAsync(this IClientTemplate operations, string clientId, object body = default(object), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The body is typed as object, so any value that serializes can be sent; no
                // partition is passed here, unlike the get and delete calls.
                using (var _result = await operations.UpdateClientWithHttpMessagesAsync(clientId, body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returning inside the using still disposes the response before the caller
                    // receives the updated client.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Create a Client Secret
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.IdentityServer.Client.Models.SecretDto> GenerateSecretAsync(this IClientTemplate operations, UiPath.IdentityServer.Client.Models.CreateClientSecretCommand body = default(UiPath.IdentityServer.Client.Models.CreateClientSecretCommand), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The created secret is returned in the response body, so this is the only point
                // where the caller receives it from this call.
                using (var _result = await operations.GenerateSecretWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The secret body is copied out before the response is disposed, so it is not
                    // tied to the lifetime of the HTTP response.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Delete a Client Secret
            /// </summary>
            /// <remarks>
            /// Delete a Client Secret with a specified id
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteSecretAsync(this IClientTemplate operations, System.Guid partitionGlobalId, long secretId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.DeleteSecretWithHttpMessagesAsync(partitionGlobalId, secretId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
