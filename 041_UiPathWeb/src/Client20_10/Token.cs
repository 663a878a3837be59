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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<AccessToken>> PostWithHttpMessagesAsync(AccessTokenRequest body = default(AccessTokenRequest), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Token/Post")
                .WithBody(body);
            return Client.SendAsync<AccessToken>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> GetWithHttpMessagesAsync(string responseType = "", string redirectUri = "", string clientId = "", string loginHint = "", string nonce = "", string state = "", System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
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
