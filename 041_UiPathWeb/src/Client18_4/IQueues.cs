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
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.Web.Client18_4.Models.QueueItemDto>> StartTransactionWithHttpMessagesAsync(UiPath.Web.Client18_4.Models.StartTransactionParameters startTransactionParameters = default(UiPath.Web.Client18_4.Models.StartTransactionParameters), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.Web.Client18_4.Models.QueueItemDto>> AddQueueItemWithHttpMessagesAsync(UiPath.Web.Client18_4.Models.QueueItemParameters queueItemParameters = default(UiPath.Web.Client18_4.Models.QueueItemParameters), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> SetTransactionResultByIdWithHttpMessagesAsync(long id, UiPath.Web.Client20_4.Models.SetTransactionParameters setTransactionParameters = default(UiPath.Web.Client20_4.Models.SetTransactionParameters), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
