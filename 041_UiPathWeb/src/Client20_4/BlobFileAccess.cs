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
    /// The BlobFileAccess operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class BlobFileAccess : IServiceOperations<WebApiClient>, IBlobFileAccess
    {
        public BlobFileAccess(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<System.IO.Stream>> GetWithHttpMessagesAsync(string t = default(string), string r = default(string), string s = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/BlobFileAccess/Get")
                .Query("t", t)
                .Query("r", r)
                .Query("s", s);
            return Client.SendAsync<System.IO.Stream>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> PutWithHttpMessagesAsync(string t = default(string), string r = default(string), string s = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Put, "api/BlobFileAccess/Put")
                .Query("t", t)
                .Query("r", r)
                .Query("s", s);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
