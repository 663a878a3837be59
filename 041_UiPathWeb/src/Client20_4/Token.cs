namespace UiPath.Web.Client20_4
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
    /// The Token operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Token : IServiceOperations<WebApiClient>, IToken
    {
        public Token(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse> GetWithHttpMessagesAsync(string responseType = default(string), string redirectUri = default(string), string clientId = default(string), string loginHint = default(string), string nonce = default(string), string state = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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

        public Task<HttpOperationResponse<AccessToken>> PostWithHttpMessagesAsync(string clientId = default(string), string clientSecret = default(string), string grantType = default(string), string scope = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Token/Post")
                .Form("clientId", clientId)
                .Form("clientSecret", clientSecret)
                .Form("grantType", grantType)
                .Form("scope", scope);
            return Client.SendAsync<AccessToken>(request, customHeaders, cancellationToken);
        }
    }
}
