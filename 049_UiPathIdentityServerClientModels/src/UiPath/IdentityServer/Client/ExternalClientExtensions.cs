using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.IdentityServer.Client.Models;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for ExternalClient.
    /// </summary>
    public static class ExternalClientExtensions
    {
            /// <summary>
            /// Get
            /// </summary>
            /// <remarks>
            /// Operation to get all external clients.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<System.Collections.Generic.IList<Models.ExternalClientDto>> GetAsync(this IExternalClient operations, System.Guid partitionGlobalId, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The using block disposes the response wrapper, which releases the underlying
                // HTTP request and response messages. Body has already been deserialized by this
                // point, so it stays usable after disposal. ConfigureAwait(false) avoids resuming
                // on the caller's synchronization context, so a caller that blocks on this task
                // does not deadlock. Null is passed for custom headers, so only the client's
                // default headers are sent.
                using (var _result = await operations.GetWithHttpMessagesAsync(partitionGlobalId, null, cancellationToken).ConfigureAwait(false))
                {
                    // A successful call with an empty list returns an empty collection or null,
                    // depending on what the service sent. Callers should handle both. Errors are
                    // not caught here; any exception from the call propagates unchanged to the
                    // caller.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get
            /// </summary>
            /// <remarks>
            /// Operation to get an external client.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='clientId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Models.ExternalClientDto> Get1Async(this IExternalClient operations, System.Guid partitionGlobalId, string clientId, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Same pattern as the list call. The partition id and the client id together
                // identify one external client. Null is passed for custom headers, and the
                // cancellation token is forwarded unchanged.
                using (var _result = await operations.Get1WithHttpMessagesAsync(partitionGlobalId, clientId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized client is returned. Status code and response headers
                    // are dropped with the disposed wrapper, so a caller that needs them must call
                    // Get1WithHttpMessagesAsync directly.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Update
            /// </summary>
            /// <remarks>
            /// Operation to update an external client.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='clientId'>
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task UpdateAsync(this IExternalClient operations, System.Guid partitionGlobalId, string clientId, Models.UpdateExternalClientCommand body = default(Models.UpdateExternalClientCommand), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.UpdateWithHttpMessagesAsync(partitionGlobalId, clientId, body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Delete
            /// </summary>
            /// <remarks>
            /// Operation to delete an external client.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='clientId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteAsync(this IExternalClient operations, System.Guid partitionGlobalId, string clientId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.DeleteWithHttpMessagesAsync(partitionGlobalId, clientId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Create
            /// </summary>
            /// <remarks>
            /// Operation to create an external client.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Models.ExternalClientDto> CreateAsync(this IExternalClient operations, Models.CreateExternalClientCommand body = default(Models.CreateExternalClientCommand), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Create takes no partition id argument here. Any partition information has to
                // travel inside the command body. A null body is passed through as is, with no
                // check made in this helper.
                using (var _result = await operations.CreateWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The returned client reflects what the service stored, including any values
                    // it assigned on creation.
                    return _result.Body;
                }
            }

            /// <summary>
            /// GenerateSecret
            /// </summary>
            /// <remarks>
            /// Operation to generate an external client secret.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='clientId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<string> GenerateSecretAsync(this IExternalClient operations, System.Guid partitionGlobalId, string clientId, CancellationToken cancellationToken = default(CancellationToken))
            {
                // This overload addresses the client by partition id and client id. Its result is
                // a plain string, unlike the body-based overload, which returns a SecretDto.
                using (var _result = await operations.GenerateSecretWithHttpMessagesAsync(partitionGlobalId, clientId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The generated value comes back only in this return value. Nothing in this
                    // helper stores or caches it, so the caller must keep it if it is needed
                    // later.
                    return _result.Body;
                }
            }

            /// <summary>
            /// GenerateSecret
            /// </summary>
            /// <remarks>
            /// Operation to generate an external client secret.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Models.SecretDto> GenerateSecret1Async(this IExternalClient operations, Models.CreateClientSecretCommand body = default(Models.CreateClientSecretCommand), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The body-based overload carries its identifying data in the command rather than
                // in arguments. A null body is forwarded unchanged.
                using (var _result = await operations.GenerateSecret1WithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The disposal of the wrapper does not affect the returned SecretDto, since it
                    // is already a deserialized object.
                    return _result.Body;
                }
            }

            /// <summary>
            /// DeleteSecret
            /// </summary>
            /// <remarks>
            /// Operation to delete an external client secret.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='partitionGlobalId'>
            /// </param>
            /// <param name='secretId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteSecretAsync(this IExternalClient operations, System.Guid partitionGlobalId, long secretId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.DeleteSecretWithHttpMessagesAsync(partitionGlobalId, secretId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

    }
}
