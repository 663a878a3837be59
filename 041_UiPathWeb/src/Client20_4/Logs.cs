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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> PostWithHttpMessagesAsync(object message, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (message == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "message");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Logs/Post")
                .WithBody(message);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> SubmitLogsWithHttpMessagesAsync(IList<string> logEntries, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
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
