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
    /// The Logs operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Logs : IServiceOperations<WebApiClient>, ILogs
    {
        public Logs(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse> PostWithHttpMessagesAsync(object message, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (message == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "message");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Logs/Post")
                .WithBody(message);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SubmitLogsWithHttpMessagesAsync(IList<string> logEntries, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (logEntries == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "logEntries");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Logs/SubmitLogs")
                .WithBody(logEntries);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
