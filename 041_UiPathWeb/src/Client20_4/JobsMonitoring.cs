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
    /// The JobsMonitoring operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class JobsMonitoring : IServiceOperations<WebApiClient>, IJobsMonitoring
    {
        public JobsMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.HealthStateDataProcessHealthStateData>> GetProcessesHealthStateWithHttpMessagesAsync(UiPath.Web.Client20_4.Models.ProcessesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (filters == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "filters");
            }
            filters.Validate();
            var request = new WebApiRequest(HttpMethod.Post, "api/JobsMonitoring/GetProcessesHealthState")
                .WithBody(filters)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.HealthStateDataProcessHealthStateData>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.JobsCounts>> GetJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetJobsCounts")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.JobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<System.Collections.Generic.IList<UiPath.Web.Client20_4.Models.RunningJobsEvolution>>> GetRunningJobsEvolutionWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetRunningJobsEvolution")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<System.Collections.Generic.IList<UiPath.Web.Client20_4.Models.RunningJobsEvolution>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.PagedDataScheduledJobsCounts>> GetScheduledJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), ScheduledCountsSortingPaginationFilterOrderBy? pagingorderBy = default(ScheduledCountsSortingPaginationFilterOrderBy? ), ScheduledCountsSortingPaginationFilterDirection? pagingdirection = default(ScheduledCountsSortingPaginationFilterDirection? ), string pagingsearchParam = default(string), int? pagingpageSize = default(int? ), int? pagingpageNo = default(int? ), int? pagingtimeFrameMinutes = default(int? ), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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
            return Client.SendAsync<UiPath.Web.Client20_4.Models.PagedDataScheduledJobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.FinishedJobsCounts>> GetFinishedJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetFinishedJobsCounts")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_4.Models.FinishedJobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<System.Collections.Generic.IList<UiPath.Web.Client20_4.Models.FinishedJobsEvolution>>> GetFinishedJobsEvolutionWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/JobsMonitoring/GetFinishedJobsEvolution")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<System.Collections.Generic.IList<UiPath.Web.Client20_4.Models.FinishedJobsEvolution>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.PagedDataProcessJobsCounts>> GetProcessJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), ProcessCountsSortingPaginationFilterOrderBy? pagingorderBy = default(ProcessCountsSortingPaginationFilterOrderBy? ), ProcessCountsSortingPaginationFilterDirection? pagingdirection = default(ProcessCountsSortingPaginationFilterDirection? ), string pagingsearchParam = default(string), int? pagingpageSize = default(int? ), int? pagingpageNo = default(int? ), int? pagingtimeFrameMinutes = default(int? ), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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
            return Client.SendAsync<UiPath.Web.Client20_4.Models.PagedDataProcessJobsCounts>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.PagedDataProcessDetails>> GetProcessesTableWithHttpMessagesAsync(long? filtersenvironmentId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), ReleasesSortingPaginationFilterOrderBy? pagingorderBy = default(ReleasesSortingPaginationFilterOrderBy? ), ReleasesSortingPaginationFilterDirection? pagingdirection = default(ReleasesSortingPaginationFilterDirection? ), string pagingsearchParam = default(string), int? pagingpageSize = default(int? ), int? pagingpageNo = default(int? ), int? pagingtimeFrameMinutes = default(int? ), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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
            return Client.SendAsync<UiPath.Web.Client20_4.Models.PagedDataProcessDetails>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_4.Models.PagedDataFinishedJobDetails>> GetFinishedJobsDetailsWithHttpMessagesAsync(long? filtersentityId = default(long? ), bool? filtersincludeSubfolders = default(bool? ), int? filterstimeFrameMinutes = default(int? ), IList<long?> filtersentityIds = default(IList<long?>), FinishedJobsSortingPaginationFilterOrderBy? pagingorderBy = default(FinishedJobsSortingPaginationFilterOrderBy? ), FinishedJobsSortingPaginationFilterDirection? pagingdirection = default(FinishedJobsSortingPaginationFilterDirection? ), string pagingsearchParam = default(string), int? pagingpageSize = default(int? ), int? pagingpageNo = default(int? ), int? pagingtimeFrameMinutes = default(int? ), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long? ), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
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
            return Client.SendAsync<UiPath.Web.Client20_4.Models.PagedDataFinishedJobDetails>(request, customHeaders, cancellationToken);
        }
    }
}
