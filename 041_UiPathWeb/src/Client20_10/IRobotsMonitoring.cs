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

    public partial interface IRobotsMonitoring
    {
        Task<HttpOperationResponse<CurrentJobTiming>> GetRobotCurrentJobTimingWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<RobotDetails>> GetRobotDetailsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<RobotJobsStats>> GetRobotJobsStatsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<RobotQueueItemsStats>> GetRobotQueueItemsStatsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<HealthStateDataOfRobotHealthStateData>> GetRobotsHealthStateWithHttpMessagesAsync(RobotsMonitoringFilters body = default(RobotsMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<RobotsStateCounts>> GetRobotsStateCountsWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<PagedDataOfRobotDetailsRow>> GetRobotsTableWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RobotTableSortableColumn? pagingorderBy = default(RobotTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<RuntimesCounts>> GetRuntimesCountsWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<PagedDataOfRuntimeDetails>> GetRuntimesTableWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RuntimesTableSortableColumn? pagingorderBy = default(RuntimesTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
