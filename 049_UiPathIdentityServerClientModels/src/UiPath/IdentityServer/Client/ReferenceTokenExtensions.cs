namespace UiPath.IdentityServer.Client
{
    using Models;
    using Microsoft.Rest;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for ReferenceToken.
    /// </summary>
    public static class ReferenceTokenExtensions
    {
            /// <summary>
            /// Creates the reference token and returns it.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// The create reference token command.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<string> CreateTokenAsync(this IReferenceToken operations, CreateReferenceTokenCommand body = default(CreateReferenceTokenCommand), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The using declaration disposes the HttpOperationResponse when the method
                // returns, so only the body outlives the call; a caller gets no headers or status
                // code from here. The null argument passes no custom headers.
                using var _result = await operations.CreateTokenWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false);
                return _result.Body;
            }

            /// <summary>
            /// Gets the reference tokens of the current user.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ReferenceTokenDto>> GetTokensAsync(this IReferenceToken operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) avoids resuming on the caller's synchronization context,
                // which keeps callers that block on the task from deadlocking.
                using var _result = await operations.GetTokensWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false);
                return _result.Body;
            }

            /// <summary>
            /// Deletes all the tokens of the current user.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task BulkDeleteTokensAsync(this IReferenceToken operations, BulkDeleteReferenceTokensCommand body = default(BulkDeleteReferenceTokensCommand), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.BulkDeleteTokensWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Gets the reference token by id if it belongs to the current user.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='referenceTokenId'>
            /// The reference token id.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<ReferenceTokenDto> GetTokenAsync(this IReferenceToken operations, string referenceTokenId, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The body is read before disposal takes effect, because the using declaration
                // only runs Dispose when the method exits.
                using var _result = await operations.GetTokenWithHttpMessagesAsync(referenceTokenId, null, cancellationToken).ConfigureAwait(false);
                return _result.Body;
            }

            /// <summary>
            /// Deletes a reference token by id if it belongs to the current user.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='referenceTokenId'>
            /// The reference token id.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task DeleteTokenAsync(this IReferenceToken operations, string referenceTokenId, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.DeleteTokenWithHttpMessagesAsync(referenceTokenId, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Regenerates an existing token and returns it.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='referenceTokenId'>
            /// The reference token id.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<string> RegenerateTokenAsync(this IReferenceToken operations, string referenceTokenId, RegenerateReferenceTokenCommand body = default(RegenerateReferenceTokenCommand), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The referenceTokenId selects the token and the optional body carries the
                // regenerate command; the new token string is returned and the response is
                // released once it has been read.
                using var _result = await operations.RegenerateTokenWithHttpMessagesAsync(referenceTokenId, body, null, cancellationToken).ConfigureAwait(false);
                return _result.Body;
            }

            /// <summary>
            /// Exchanges the reference token for an access token unecryptable by the
            /// client.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// The reference token to exchange.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UserAccessTokenDto> ExchangeReferenceTokenAsync(this IReferenceToken operations, string body = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The reference token is sent as the raw string body; passing the default null
                // sends no token. The response is released after the access token object is taken
                // from it.
                using var _result = await operations.ExchangeReferenceTokenWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false);
                return _result.Body;
            }
    }
}
