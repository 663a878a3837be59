namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Token.
    /// </summary>
    public static class TokenExtensions
    {
            /// <summary>
            /// Generate an Access Token
            /// </summary>
            /// <remarks>
            /// idm:token:create
            /// Returns the Access Token after a successful authentication process
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            public static AccessToken Post(this IToken operations, AccessTokenRequest body = default(AccessTokenRequest))
            {
                // Blocks until the token request completes. A failed authentication shows up as an
                // exception thrown by the WithHttpMessages call, not as a null return.
                return operations.PostAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Generate an Access Token
            /// </summary>
            /// <remarks>
            /// idm:token:create
            /// Returns the Access Token after a successful authentication process
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<AccessToken> PostAsync(this IToken operations, AccessTokenRequest body = default(AccessTokenRequest), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is disposed after Body is read; the returned AccessToken object
                // stays usable afterwards.
                using (var _result = await operations.PostWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // May be null if the response carries no body. Callers should check before
                    // using the token.
                    return _result.Body;
                }
            }

        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='responseType'>
        /// </param>
        /// <param name='redirectUri'>
        /// </param>
        /// <param name='clientId'>
        /// </param>
        /// <param name='loginHint'>
        /// </param>
        /// <param name='nonce'>
        /// </param>
        /// <param name='state'>
        /// </param>
        public static void Get(this IToken operations, string responseType = "", string redirectUri = "", string clientId = "", string loginHint = "", string nonce = "", string state = "")
        {
            // Unlike the other methods, these parameters default to empty strings rather than
            // null. An argument the caller leaves out is therefore passed on as "" instead of
            // null. Nothing is returned, and the response is disposed inside GetAsync.
            operations.GetAsync(responseType, redirectUri, clientId, loginHint, nonce, state).GetAwaiter().GetResult();
        }

        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='responseType'>
        /// </param>
        /// <param name='redirectUri'>
        /// </param>
        /// <param name='clientId'>
        /// </param>
        /// <param name='loginHint'>
        /// </param>
        /// <param name='nonce'>
        /// </param>
        /// <param name='state'>
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task GetAsync(this IToken operations, string responseType = "", string redirectUri = "", string clientId = "", string loginHint = "", string nonce = "", string state = "", CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.GetWithHttpMessagesAsync(responseType, redirectUri, clientId, loginHint, nonce, state, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

    }
}
