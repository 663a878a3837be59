namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;
    using RunningJobsEvolution = UiPath.Web.Client20_4.Models.RunningJobsEvolution;

    /// <summary>
    /// JobsMonitoring operations.
    /// </summary>
    public interface IJobsMonitoring
    {
        /// <summary>
        /// Returns jobs counts (job state: successful, faulted, stopped) per machine.,
        ///  Can have optional 'mode=withdeleted' parameter to show historical data
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.FinishedJobsCounts>> GetFinishedJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns job details details about a finished job:(start/end time, state, ...),
        ///  Can have optional 'mode=withdeleted' parameter to show historical data
        /// </summary>
        /// <param name='filtersentityId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='pagingorderBy'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingdirection'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingsearchParam'>
        /// </param>
        /// <param name='pagingpageSize'>
        /// </param>
        /// <param name='pagingpageNo'>
        /// </param>
        /// <param name='pagingtimeFrameMinutes'>
        /// </param>
        /// <param name='pagingentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.PagedDataOfFinishedJobDetails>> GetFinishedJobsDetailsWithHttpMessagesAsync(long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), FinishedJobsTableSortableColumn? pagingorderBy = default(FinishedJobsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns finished jobs evolution per day starting with the provided timeframe,
        ///  Can have optional 'mode=withdeleted' parameter to show historical data
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<System.Collections.Generic.IList<FinishedJobsEvolution>>> GetFinishedJobsEvolutionWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns jobs counts (job state: running, suspended) per machine.,
        ///  Can have optional 'mode=withdeleted' parameter to show historical data
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.JobsCounts>> GetJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns health state (as number of processes in each state) (state: success,
        /// error, pendingStatus, neverRunYet)
        /// </summary>
        /// <param name='body'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.HealthStateDataOfProcessHealthStateData>> GetProcessesHealthStateWithHttpMessagesAsync(ProcessesMonitoringFilters body = default(ProcessesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns the process name and description and if enabled and in which folder,
        ///  Can have optional 'mode=withdeleted' parameter to show historical data
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='pagingorderBy'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingdirection'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingsearchParam'>
        /// </param>
        /// <param name='pagingpageSize'>
        /// </param>
        /// <param name='pagingpageNo'>
        /// </param>
        /// <param name='pagingtimeFrameMinutes'>
        /// </param>
        /// <param name='pagingentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.PagedDataOfProcessDetails>> GetProcessesTableWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), ProcessTableSortableColumn? pagingorderBy = default(ProcessTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns jobs counts (job state: successful, faulted, stopped) per process
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='pagingorderBy'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingdirection'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingsearchParam'>
        /// </param>
        /// <param name='pagingpageSize'>
        /// </param>
        /// <param name='pagingpageNo'>
        /// </param>
        /// <param name='pagingtimeFrameMinutes'>
        /// </param>
        /// <param name='pagingentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.PagedDataOfProcessJobsCounts>> GetProcessJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), ProcessCountsTableSortableColumn? pagingorderBy = default(ProcessCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns running jobs evolution per day starting with the provided timeframe
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<System.Collections.Generic.IList<RunningJobsEvolution>>> GetRunningJobsEvolutionWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns jobs counts per scheduled process
        /// </summary>
        /// <param name='filtersenvironmentId'>
        /// </param>
        /// <param name='filtersincludeSubfolders'>
        /// </param>
        /// <param name='filterstimeFrameMinutes'>
        /// </param>
        /// <param name='filtersentityIds'>
        /// </param>
        /// <param name='pagingorderBy'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingdirection'>
        /// You must use one of the defined enum values or leave it undefined in order to
        /// retrieve all the data
        /// </param>
        /// <param name='pagingsearchParam'>
        /// </param>
        /// <param name='pagingpageSize'>
        /// </param>
        /// <param name='pagingpageNo'>
        /// </param>
        /// <param name='pagingtimeFrameMinutes'>
        /// </param>
        /// <param name='pagingentityIds'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.PagedDataOfScheduledJobsCounts>> GetScheduledJobsCountsWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), ScheduledCountsTableSortableColumn? pagingorderBy = default(ScheduledCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
