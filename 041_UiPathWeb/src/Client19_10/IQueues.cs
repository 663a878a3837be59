namespace UiPath.Web.Client19_10
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public partial interface IQueues
    {
        Task<HttpOperationResponse<UiPath.Web.Client19_10.Models.QueueItemDto>> StartTransactionWithHttpMessagesAsync(UiPath.Web.Client19_10.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client19_10.Models.StartTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<UiPath.Web.Client19_10.Models.QueueItemDto>> AddQueueItemWithHttpMessagesAsync(UiPath.Web.Client19_10.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client19_10.Models.QueueItemParameters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<UiPath.Web.Client19_10.Models.BulkOperationResponseDtoFailedQueueItemDto>> BulkAddQueueItemsWithHttpMessagesAsync(UiPath.Web.Client19_10.Models.BulkAddQueueItemsParameters bulkAddQueueItemsParameters, long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> SetTransactionResultByIdWithHttpMessagesAsync(long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
