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
    using RobotsMonitoringFilters = UiPath.Web.Client20_4.Models.RobotsMonitoringFilters;
    using RobotsStateCounts = UiPath.Web.Client20_4.Models.RobotsStateCounts;
    using RuntimesCounts = UiPath.Web.Client20_4.Models.RuntimesCounts;

    /// <summary>
    /// The RobotsMonitoring operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class RobotsMonitoring : IServiceOperations<WebApiClient>, IRobotsMonitoring
    {
        public RobotsMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<CurrentJobTiming>> GetRobotCurrentJobTimingWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRobotCurrentJobTiming")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<CurrentJobTiming>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotDetails>> GetRobotDetailsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRobotDetails")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<RobotDetails>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotJobsStats>> GetRobotJobsStatsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRobotJobsStats")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<RobotJobsStats>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotQueueItemsStats>> GetRobotQueueItemsStatsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRobotQueueItemsStats")
                .Query("filters.entityId", filtersentityId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<RobotQueueItemsStats>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<HealthStateDataOfRobotHealthStateData>> GetRobotsHealthStateWithHttpMessagesAsync(RobotsMonitoringFilters body = default(RobotsMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            body?.Validate();
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsMonitoring/GetRobotsHealthState")
                .WithBody(body)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<HealthStateDataOfRobotHealthStateData>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotsStateCounts>> GetRobotsStateCountsWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRobotsStateCounts")
                .Query("filters.robotType", filtersrobotType)
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<RobotsStateCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<PagedDataOfRobotDetailsRow>> GetRobotsTableWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RobotTableSortableColumn? pagingorderBy = default(RobotTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRobotsTable")
                .Query("filters.robotType", filtersrobotType)
                .Query("filters.environmentId", filtersenvironmentId)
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
            return Client.SendAsync<PagedDataOfRobotDetailsRow>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RuntimesCounts>> GetRuntimesCountsWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRuntimesCounts")
                .Query("filters.robotType", filtersrobotType)
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<RuntimesCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<PagedDataOfRuntimeDetails>> GetRuntimesTableWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RuntimesTableSortableColumn? pagingorderBy = default(RuntimesTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsMonitoring/GetRuntimesTable")
                .Query("filters.robotType", filtersrobotType)
                .Query("filters.environmentId", filtersenvironmentId)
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
            return Client.SendAsync<PagedDataOfRuntimeDetails>(request, customHeaders, cancellationToken);
        }
    }
}
