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

    public partial interface IQueuesSlaMonitoring
    {
        Task<HttpOperationResponse<PagedDataQueueSlaPredictionRow>> GetQueueSlaPredictionsWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<HealthStateDataQueueSlaStatusOverviewRow>> GetQueueSlaPredictionOverviewsWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
