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
    /// The Queues operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Queues : IServiceOperations<WebApiClient>, IQueues
    {
        public Queues(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.QueueItemDto>> StartTransactionWithHttpMessagesAsync(UiPath.Web.Client20_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client20_4.Models.StartTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues/StartTransaction")
                .WithBody(startTransactionParameters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.QueueItemDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.QueueItemDto>> AddQueueItemWithHttpMessagesAsync(UiPath.Web.Client20_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client20_4.Models.QueueItemParameters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues/AddQueueItem")
                .WithBody(queueItemParameters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.QueueItemDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.BulkOperationResponseDtoFailedQueueItemDto>> BulkAddQueueItemsWithHttpMessagesAsync(UiPath.Web.Client20_4.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (bulkAddQueueItemsParameters == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "bulkAddQueueItemsParameters");
            }
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues/BulkAddQueueItems")
                .WithBody(bulkAddQueueItemsParameters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.BulkOperationResponseDtoFailedQueueItemDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SetTransactionResultByIdWithHttpMessagesAsync(long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "odata/Queues({id})/SetTransactionResult")
                .Path("id", id)
                .WithBody(setTransactionParameters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
