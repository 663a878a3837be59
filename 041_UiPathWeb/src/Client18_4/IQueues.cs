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

    public partial interface IQueues
    {
        Task<HttpOperationResponse<UiPath.Web.Client18_4.Models.QueueItemDto>> StartTransactionWithHttpMessagesAsync(UiPath.Web.Client18_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client18_4.Models.StartTransactionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<UiPath.Web.Client18_4.Models.QueueItemDto>> AddQueueItemWithHttpMessagesAsync(UiPath.Web.Client18_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client18_4.Models.QueueItemParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> SetTransactionResultByIdWithHttpMessagesAsync(long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
