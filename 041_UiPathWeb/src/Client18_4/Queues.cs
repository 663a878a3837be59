namespace UiPath.Web.Client18_4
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
    /// The Queues operations, sent through the Client18_4 client.
    /// </summary>
    internal partial class Queues : IServiceOperations<WebApiClient>, IQueues
    {
        public Queues(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client18_4.Models.QueueItemDto>> StartTransactionWithHttpMessagesAsync(UiPath.Web.Client18_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client18_4.Models.StartTransactionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues/StartTransaction")
                .WithBody(startTransactionParameters);
            return Client.SendAsync<UiPath.Web.Client18_4.Models.QueueItemDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client18_4.Models.QueueItemDto>> AddQueueItemWithHttpMessagesAsync(UiPath.Web.Client18_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client18_4.Models.QueueItemParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues/AddQueueItem")
                .WithBody(queueItemParameters);
            return Client.SendAsync<UiPath.Web.Client18_4.Models.QueueItemDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SetTransactionResultByIdWithHttpMessagesAsync(long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues({id})/SetTransactionResult")
                .Path("id", id)
                .WithBody(setTransactionParameters);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
