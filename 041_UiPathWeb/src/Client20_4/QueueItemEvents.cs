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
    /// The QueueItemEvents operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class QueueItemEvents : IServiceOperations<WebApiClient>, IQueueItemEvents
    {
        public QueueItemEvents(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.ODataValueIEnumerableQueueItemEventDto>> GetWithHttpMessagesAsync(string expand = null, string filter = null, string select = null, string orderby = null, int? top = default(int? ), int? skip = default(int? ), bool? count = default(bool? ), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "odata/QueueItemEvents")
                .Query("$expand", expand)
                .Query("$filter", filter)
                .Query("$select", select)
                .Query("$orderby", orderby)
                .Query("$top", top)
                .Query("$skip", skip)
                .Query("$count", count)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.ODataValueIEnumerableQueueItemEventDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.QueueItemEventDto>> GetByIdWithHttpMessagesAsync(long id, string expand = null, string select = null, long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "odata/QueueItemEvents({id})")
                .Path("id", id)
                .Query("$expand", expand)
                .Query("$select", select)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.QueueItemEventDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.ODataValueIEnumerableQueueItemEventDto>> GetQueueItemEventsHistoryByQueueitemidWithHttpMessagesAsync(long queueItemId, long? xUIPATHOrganizationUnitId = default(long? ), string expand = null, string filter = null, string select = null, string orderby = null, int? top = default(int? ), int? skip = default(int? ), bool? count = default(bool? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "odata/QueueItemEvents/GetQueueItemEventsHistoryByQueueitemid")
                .Query("queueItemId", queueItemId)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId)
                .Query("$expand", expand)
                .Query("$filter", filter)
                .Query("$select", select)
                .Query("$orderby", orderby)
                .Query("$top", top)
                .Query("$skip", skip)
                .Query("$count", count);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.ODataValueIEnumerableQueueItemEventDto>(request, customHeaders, cancellationToken);
        }
    }
}
