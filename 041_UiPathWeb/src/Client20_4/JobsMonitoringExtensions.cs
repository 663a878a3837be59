namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for JobsMonitoring.
    /// </summary>
    public static class JobsMonitoringExtensions
    {
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// Request body.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static HealthStateDataProcessHealthStateData GetProcessesHealthState(this IJobsMonitoring operations, ProcessesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks the calling thread until the async call finishes.
                // GetAwaiter().GetResult() rethrows the first exception directly rather than
                // wrapping it in an AggregateException, so callers catch the same exception types
                // as with the async form. Calling this on a thread with a single-threaded
                // synchronization context, such as a UI thread, is only workable because the async
                // method awaits with ConfigureAwait(false).
                return operations.GetProcessesHealthStateAsync(filters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// Request body.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<HealthStateDataProcessHealthStateData> GetProcessesHealthStateAsync(this IJobsMonitoring operations, ProcessesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Passes null for the custom headers, so only the organization unit header reaches
                // the request. ConfigureAwait(false) lets the continuation run on any thread pool
                // thread. Without it, the synchronous wrapper above could deadlock waiting for a
                // context it is itself blocking. The using block disposes the response wrapper,
                // including its HTTP request and response messages, once the body has been read.
                using (var _result = await operations.GetProcessesHealthStateWithHttpMessagesAsync(filters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is deserialized before disposal, so the returned model stays usable
                    // after the using block ends. It can be null when the service returns no
                    // content.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static JobsCounts GetJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Synchronous form of GetJobsCountsAsync, and it blocks the caller the same way.
                // Every filter is optional: a null value is passed through unchanged and is never
                // replaced with a default here. A null entity id list is forwarded as null, not as
                // an empty list.
                return operations.GetJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<JobsCounts> GetJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The argument order must match the WithHttpMessages signature exactly. Several
                // neighbouring parameters share a type, such as the two long? values and the two
                // int? values. Swapping them would still compile but would send the wrong filter.
                using (var _result = await operations.GetJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body is kept. The status code and response headers are
                    // dropped with the disposed wrapper.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static IList<RunningJobsEvolution> GetRunningJobsEvolution(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async call. An empty time frame or entity list is forwarded as
                // given, and no local check is made on it.
                return operations.GetRunningJobsEvolutionAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<RunningJobsEvolution>> GetRunningJobsEvolutionAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The null custom headers and ConfigureAwait(false) follow the same rule as the
                // other calls in this class. The same argument order is needed here as in the
                // counts call.
                using (var _result = await operations.GetRunningJobsEvolutionWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The returned list may be empty or null, depending on the service response.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static PagedDataScheduledJobsCounts GetScheduledJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ScheduledCountsSortingPaginationFilterOrderBy? pagingorderBy = default(ScheduledCountsSortingPaginationFilterOrderBy?), ScheduledCountsSortingPaginationFilterDirection? pagingdirection = default(ScheduledCountsSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async call. The filters group and the paging group both carry a
                // time frame and an entity id list. Each is passed separately, and this method
                // never copies one into the other.
                return operations.GetScheduledJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<PagedDataScheduledJobsCounts> GetScheduledJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ScheduledCountsSortingPaginationFilterOrderBy? pagingorderBy = default(ScheduledCountsSortingPaginationFilterOrderBy?), ScheduledCountsSortingPaginationFilterDirection? pagingdirection = default(ScheduledCountsSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The filters group's entity ids and the paging group's entity ids are two
                // separate arguments, both of the same list type. Keep the filters values first
                // and the paging values second, because a swap would compile without error. The
                // sort field and direction use the scheduled-counts enums and cannot take the
                // enums of other tables.
                using (var _result = await operations.GetScheduledJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The paged result is returned as the service sent it. No further pages are
                    // fetched here, so walking through pages means calling again with the next
                    // page number.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static FinishedJobsCounts GetFinishedJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async call, with the same optional filters as the other count
                // queries.
                return operations.GetFinishedJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<FinishedJobsCounts> GetFinishedJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The argument order matches the WithHttpMessages call, with null for the custom
                // headers.
                using (var _result = await operations.GetFinishedJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the body is returned, and the HTTP wrapper is disposed on exit.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static IList<FinishedJobsEvolution> GetFinishedJobsEvolution(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async call. A null time frame is forwarded rather than replaced.
                return operations.GetFinishedJobsEvolutionAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<FinishedJobsEvolution>> GetFinishedJobsEvolutionAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The filter arguments are forwarded in the same order as in the running-jobs
                // query.
                using (var _result = await operations.GetFinishedJobsEvolutionWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The returned list may be empty or null, depending on the service response.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static PagedDataProcessJobsCounts GetProcessJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ProcessCountsSortingPaginationFilterOrderBy? pagingorderBy = default(ProcessCountsSortingPaginationFilterOrderBy?), ProcessCountsSortingPaginationFilterDirection? pagingdirection = default(ProcessCountsSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async call. The paging values are passed in the order sort field,
                // direction, search text, page size, page number, time frame, entity ids.
                return operations.GetProcessJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<PagedDataProcessJobsCounts> GetProcessJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ProcessCountsSortingPaginationFilterOrderBy? pagingorderBy = default(ProcessCountsSortingPaginationFilterOrderBy?), ProcessCountsSortingPaginationFilterDirection? pagingdirection = default(ProcessCountsSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The process-counts enums are used for sorting here, and they differ in type from
                // those of the scheduled and releases tables.
                using (var _result = await operations.GetProcessJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Exactly one page is returned, as sent by the service.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static PagedDataProcessDetails GetProcessesTable(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ReleasesSortingPaginationFilterOrderBy? pagingorderBy = default(ReleasesSortingPaginationFilterOrderBy?), ReleasesSortingPaginationFilterDirection? pagingdirection = default(ReleasesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async call. Sorting uses the Releases enums even though the method
                // reads a processes table.
                return operations.GetProcessesTableAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<PagedDataProcessDetails> GetProcessesTableAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ReleasesSortingPaginationFilterOrderBy? pagingorderBy = default(ReleasesSortingPaginationFilterOrderBy?), ReleasesSortingPaginationFilterDirection? pagingdirection = default(ReleasesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The int? page size, page number and time frame sit next to each other, so their
                // order must stay as given.
                using (var _result = await operations.GetProcessesTableWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersentityId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static PagedDataFinishedJobDetails GetFinishedJobsDetails(this IJobsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), FinishedJobsSortingPaginationFilterOrderBy? pagingorderBy = default(FinishedJobsSortingPaginationFilterOrderBy?), FinishedJobsSortingPaginationFilterDirection? pagingdirection = default(FinishedJobsSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The first filter here is an entity id, not an environment id as in the other
                // queries, and it is passed first in the same position.
                return operations.GetFinishedJobsDetailsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersentityId'>
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='pagingorderBy'>
            /// </param>
            /// <param name='pagingdirection'>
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
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<PagedDataFinishedJobDetails> GetFinishedJobsDetailsAsync(this IJobsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), FinishedJobsSortingPaginationFilterOrderBy? pagingorderBy = default(FinishedJobsSortingPaginationFilterOrderBy?), FinishedJobsSortingPaginationFilterDirection? pagingdirection = default(FinishedJobsSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Keep filtersentityId and filtersentityIds distinct. The first is a single long?
                // and the second is a list, so they go to different parameters.
                using (var _result = await operations.GetFinishedJobsDetailsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // A single page of finished job details is returned.
                    return _result.Body;
                }
            }

    }
}
