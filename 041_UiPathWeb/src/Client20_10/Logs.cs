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
    /// The Logs operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Logs : IServiceOperations<WebApiClient>, ILogs
    {
        public Logs(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse> PostWithHttpMessagesAsync(object body = default(object), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Logs/Post")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SubmitLogsWithHttpMessagesAsync(IList<string> body = default(IList<string>), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/Logs/SubmitLogs")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
