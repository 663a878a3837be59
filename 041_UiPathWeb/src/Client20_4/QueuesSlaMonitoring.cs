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
    /// The QueuesSlaMonitoring operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class QueuesSlaMonitoring : IServiceOperations<WebApiClient>, IQueuesSlaMonitoring
    {
        public QueuesSlaMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<PagedDataQueueSlaPredictionRow>> GetQueueSlaPredictionsWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesSlaMonitoring/GetQueueSlaPredictions")
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Query("paging.orderBy", pagingorderBy)
                .Query("paging.direction", pagingdirection)
                .Query("paging.searchParam", pagingsearchParam)
                .Query("paging.pageSize", pagingpageSize)
                .Query("paging.pageNo", pagingpageNo)
                .Query("paging.timeFrameMinutes", pagingtimeFrameMinutes)
                .Query("paging.entityIds", pagingentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<PagedDataQueueSlaPredictionRow>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<HealthStateDataQueueSlaStatusOverviewRow>> GetQueueSlaPredictionOverviewsWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesSlaMonitoring/GetQueueSlaPredictionOverviews")
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Query("paging.orderBy", pagingorderBy)
                .Query("paging.direction", pagingdirection)
                .Query("paging.searchParam", pagingsearchParam)
                .Query("paging.pageSize", pagingpageSize)
                .Query("paging.pageNo", pagingpageNo)
                .Query("paging.timeFrameMinutes", pagingtimeFrameMinutes)
                .Query("paging.entityIds", pagingentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<HealthStateDataQueueSlaStatusOverviewRow>(request, customHeaders, cancellationToken);
        }
    }
}
