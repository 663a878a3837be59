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
    using RunningJobsEvolution = UiPath.Web.Client20_4.Models.RunningJobsEvolution;

    /// <summary>
    /// The JobsMonitoring operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class JobsMonitoring : IServiceOperations<WebApiClient>, IJobsMonitoring
    {
        public JobsMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<Models.FinishedJobsCounts>> GetFinishedJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetFinishedJobsCounts")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<Models.FinishedJobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Models.PagedDataOfFinishedJobDetails>> GetFinishedJobsDetailsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), FinishedJobsTableSortableColumn? pagingorderBy = default(FinishedJobsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetFinishedJobsDetails")
                .Query("filters.entityId", filtersentityId)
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
            return Client.SendAsync<Models.PagedDataOfFinishedJobDetails>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<System.Collections.Generic.IList<FinishedJobsEvolution>>> GetFinishedJobsEvolutionWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetFinishedJobsEvolution")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<System.Collections.Generic.IList<FinishedJobsEvolution>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Models.JobsCounts>> GetJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetJobsCounts")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<Models.JobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Models.HealthStateDataOfProcessHealthStateData>> GetProcessesHealthStateWithHttpMessagesAsync(ProcessesMonitoringFilters body = default(ProcessesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            body?.Validate();
            var request = new WebApiRequest(HttpMethod.Post, "api/JobsMonitoring/GetProcessesHealthState")
                .WithBody(body)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<Models.HealthStateDataOfProcessHealthStateData>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Models.PagedDataOfProcessDetails>> GetProcessesTableWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), ProcessTableSortableColumn? pagingorderBy = default(ProcessTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetProcessesTable")
                .Query("filters.environmentId", filtersenvironmentId)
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
            return Client.SendAsync<Models.PagedDataOfProcessDetails>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Models.PagedDataOfProcessJobsCounts>> GetProcessJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), ProcessCountsTableSortableColumn? pagingorderBy = default(ProcessCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetProcessJobsCounts")
                .Query("filters.environmentId", filtersenvironmentId)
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
            return Client.SendAsync<Models.PagedDataOfProcessJobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<System.Collections.Generic.IList<RunningJobsEvolution>>> GetRunningJobsEvolutionWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetRunningJobsEvolution")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<System.Collections.Generic.IList<RunningJobsEvolution>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Models.PagedDataOfScheduledJobsCounts>> GetScheduledJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), ScheduledCountsTableSortableColumn? pagingorderBy = default(ScheduledCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetScheduledJobsCounts")
                .Query("filters.environmentId", filtersenvironmentId)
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
            return Client.SendAsync<Models.PagedDataOfScheduledJobsCounts>(request, customHeaders, cancellationToken);
        }
    }
}
