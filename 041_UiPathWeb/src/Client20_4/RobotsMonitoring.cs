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
    /// The RobotsMonitoring operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class RobotsMonitoring : IServiceOperations<WebApiClient>, IRobotsMonitoring
    {
        public RobotsMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<HealthStateDataRobotHealthStateData>> GetRobotsHealthStateWithHttpMessagesAsync(RobotsMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (filters == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "filters");
            }
            filters.Validate();
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsMonitoring/GetRobotsHealthState")
                .WithBody(filters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<HealthStateDataRobotHealthStateData>(request, customHeaders, cancellationToken);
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

        public Task<HttpOperationResponse<PagedDataRobotDetailsRow>> GetRobotsTableWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RobotSortingPaginationFilterOrderBy? pagingorderBy = default(RobotSortingPaginationFilterOrderBy?), RobotSortingPaginationFilterDirection? pagingdirection = default(RobotSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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
            return Client.SendAsync<PagedDataRobotDetailsRow>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<PagedDataRuntimeDetails>> GetRuntimesTableWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RuntimesSortingPaginationFilterOrderBy? pagingorderBy = default(RuntimesSortingPaginationFilterOrderBy?), RuntimesSortingPaginationFilterDirection? pagingdirection = default(RuntimesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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
            return Client.SendAsync<PagedDataRuntimeDetails>(request, customHeaders, cancellationToken);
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
    }
}
