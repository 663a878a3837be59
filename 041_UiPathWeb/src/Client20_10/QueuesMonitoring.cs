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
    using QueueRetryRate = UiPath.Web.Client20_4.Models.QueueRetryRate;
    using QueuesMonitoringFilters = UiPath.Web.Client20_4.Models.QueuesMonitoringFilters;

    /// <summary>
    /// The QueuesMonitoring operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class QueuesMonitoring : IServiceOperations<WebApiClient>, IQueuesMonitoring
    {
        public QueuesMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<ProcessedItemsCounts>> GetProcessedItemsCountsWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetProcessedItemsCounts")
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<ProcessedItemsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<ProcessedItemsEvolutionInfo>>> GetProcessedItemsEvolutionWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetProcessedItemsEvolution")
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<ProcessedItemsEvolutionInfo>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<QueueDynamics>> GetQueueDynamicsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetQueueDynamics")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<QueueDynamics>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<QueueItemsProgress>> GetQueueItemsProgressWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetQueueItemsProgress")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<QueueItemsProgress>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<QueueRetryRate>>> GetQueueRetryRateWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetQueueRetryRate")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<QueueRetryRate>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<HealthStateDataOfQueueHealthStateData>> GetQueuesHealthStateWithHttpMessagesAsync(QueuesMonitoringFilters body = default(QueuesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            body?.Validate();
            var request = new WebApiRequest(HttpMethod.Post, "api/QueuesMonitoring/GetQueuesHealthState")
                .WithBody(body)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<HealthStateDataOfQueueHealthStateData>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<PagedDataOfQueueDetailsRow>> GetQueuesTableWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueuesTableSortableColumn? pagingorderBy = default(QueuesTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetQueuesTable")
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
            return Client.SendAsync<PagedDataOfQueueDetailsRow>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<QueueTiming>> GetQueueTimingWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetQueueTiming")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<QueueTiming>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RemainingItemsCounts>> GetRemainingItemsCountsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetRemainingItemsCounts")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<RemainingItemsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UnprocessedItemsCounts>> GetUnprocessedItemsCountsWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/QueuesMonitoring/GetUnprocessedItemsCounts")
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UnprocessedItemsCounts>(request, customHeaders, cancellationToken);
        }
    }
}
