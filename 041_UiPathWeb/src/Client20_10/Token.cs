namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The Token operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Token : IServiceOperations<WebApiClient>, IToken
    {
        public Token(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<AccessToken>> PostWithHttpMessagesAsync(AccessTokenRequest body = default(AccessTokenRequest), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Token/Post")
                .WithBody(body);
            return Client.SendAsync<AccessToken>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> GetWithHttpMessagesAsync(string responseType = "", string redirectUri = "", string clientId = "", string loginHint = "", string nonce = "", string state = "", Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Token/Get")
                .Query("responseType", responseType)
                .Query("redirectUri", redirectUri)
                .Query("clientId", clientId)
                .Query("loginHint", loginHint)
                .Query("nonce", nonce)
                .Query("state", state);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
