namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Token.
    /// </summary>
    public static class TokenExtensions
    {
            /// <summary>
            /// Gets an access token using the implicit workflow.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void Get(this IToken operations, string responseType = default(string), string redirectUri = default(string), string clientId = default(string), string loginHint = default(string), string nonce = default(string), string state = default(string))
            {
                // Blocking wrapper for the implicit flow. Every parameter defaults to null and is
                // forwarded unchanged. The response body is discarded, so this call returns no
                // token to the caller.
                operations.GetAsync(responseType, redirectUri, clientId, loginHint, nonce, state).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Gets an access token using the implicit workflow.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task GetAsync(this IToken operations, string responseType = default(string), string redirectUri = default(string), string clientId = default(string), string loginHint = default(string), string nonce = default(string), string state = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.GetWithHttpMessagesAsync(responseType, redirectUri, clientId, loginHint, nonce, state, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    
            /// <summary>
            /// Gets an access token using the client credential flow.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static AccessToken Post(this IToken operations, string clientId = default(string), string clientSecret = default(string), string grantType = default(string), string scope = default(string))
            {
                // Blocking wrapper for the client credential flow. The clientSecret is passed to
                // the HTTP call as given, and all four parameters default to null.
                return operations.PostAsync(clientId, clientSecret, grantType, scope).GetAwaiter().GetResult();
            }
    
            /// <summary>
            /// Gets an access token using the client credential flow.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<AccessToken> PostAsync(this IToken operations, string clientId = default(string), string clientSecret = default(string), string grantType = default(string), string scope = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The HTTP response wrapper is disposed when this block exits. The AccessToken
                // body has already been deserialized, so it stays valid after disposal.
                using (var _result = await operations.PostWithHttpMessagesAsync(clientId, clientSecret, grantType, scope, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the deserialized token, which may be null if the response carried no
                    // body.
                    return _result.Body;
                }
            }
    
    }
}
