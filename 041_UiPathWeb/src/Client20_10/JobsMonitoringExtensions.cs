using Microsoft.Rest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Web.Client20_10.Models;
using Newtonsoft.Json;
using RunningJobsEvolution = UiPath.Web.Client20_4.Models.RunningJobsEvolution;

namespace UiPath.Web.Client20_10
{
    /// <summary>
    /// Extension methods for JobsMonitoring.
    /// </summary>
    public static class JobsMonitoringExtensions
    {
            /// <summary>
            /// Gets the number of running, pending and resumable jobs for the specified
            /// filters.
            /// </summary>
            /// <remarks>
            /// A job is considered pending if it's in either `Pending`, `Starting` or
            /// `Resuming` states.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.JobsCounts GetJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks the calling thread until the request finishes.
                // GetAwaiter().GetResult() rethrows the original exception from the async call
                // instead of wrapping it in an AggregateException, so callers catch the same
                // exception types as with the async overload.
                return operations.GetJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the number of running, pending and resumable jobs for the specified
            /// filters.
            /// </summary>
            /// <remarks>
            /// A job is considered pending if it's in either `Pending`, `Starting` or
            /// `Resuming` states.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.JobsCounts> GetJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The arguments are passed by position, and several share a type, so a reordering
                // would still compile but send the wrong query values. The null is the
                // custom-headers dictionary, so no extra headers are added. ConfigureAwait(false)
                // lets the rest of the method run without returning to the caller's
                // synchronization context.
                using (var _result = await operations.GetJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body has already been deserialized before the response wrapper is handed
                    // back. Returning it from inside the using block is therefore fine, even
                    // though disposing the wrapper releases the underlying HTTP request and
                    // response messages.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the three values required for a chart that displays the finished jobs count -
            /// total, successful and faulted - for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.FinishedJobsCounts GetFinishedJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper over GetFinishedJobsCountsAsync. Any failure from the
                // HTTP call or from deserialization surfaces here unwrapped, because
                // GetAwaiter().GetResult() does not wrap exceptions in an AggregateException.
                return operations.GetFinishedJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the three values required for a chart that displays the finished jobs count -
            /// total, successful and faulted - for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.FinishedJobsCounts> GetFinishedJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The four filter values keep the same order as the signature, and the null stands
                // for the custom headers. filtersincludeSubfolders and filterstimeFrameMinutes
                // have different types, so the compiler would reject swapping those two. The two
                // long? values are different: filtersenvironmentId and xUIPATHOrganizationUnitId
                // would compile silently if swapped.
                using (var _result = await operations.GetFinishedJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body is kept. The status code and response headers are
                    // dropped when the response wrapper is disposed at the end of this block.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets a *paginated table* of the job details for the jobs that have finished for
            /// the specified filters.
            /// </summary>
            /// <remarks>
            /// **NOTE**: The given filters are merged with the paging filters.
            ///
            /// where the finishing filters are the same with the initial filters and the time
            /// frame filter is the one provided in the paging object.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.PagedDataOfFinishedJobDetails GetFinishedJobsDetails(this IJobsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), FinishedJobsTableSortableColumn? pagingorderBy = default(FinishedJobsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The twelve arguments keep the signature order. Several neighbours share a type:
                // pagingpageSize and pagingpageNo are both int?, filterstimeFrameMinutes and
                // pagingtimeFrameMinutes are both int?, and filtersentityIds and pagingentityIds
                // are both IList<long?>. A swap between any of these would compile and silently
                // change the query. This method takes filtersentityId where the other methods take
                // filtersenvironmentId.
                return operations.GetFinishedJobsDetailsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets a *paginated table* of the job details for the jobs that have finished for
            /// the specified filters.
            /// </summary>
            /// <remarks>
            /// **NOTE**: The given filters are merged with the paging filters.
            ///
            /// where the finishing filters are the same with the initial filters and the time
            /// frame filter is the one provided in the paging object.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.PagedDataOfFinishedJobDetails> GetFinishedJobsDetailsAsync(this IJobsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), FinishedJobsTableSortableColumn? pagingorderBy = default(FinishedJobsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The same positional rule applies here as in the synchronous overload. A trailing
                // null stands for the custom headers, and the cancellation token is passed through
                // so that cancelling it aborts the HTTP request. The time-frame and entity-id
                // values appear twice, once as filters and once as paging values. They are
                // forwarded separately, so the caller decides whether the two sets agree.
                using (var _result = await operations.GetFinishedJobsDetailsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The paged result object is returned as deserialized. Page number, page size
                    // and totals come only from the server's response; nothing is computed on the
                    // client side.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the finished jobs evolution for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static IList<FinishedJobsEvolution> GetFinishedJobsEvolution(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks until the evolution list has been fetched. It returns the same list
                // instance that the async overload produces.
                return operations.GetFinishedJobsEvolutionAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the finished jobs evolution for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<IList<FinishedJobsEvolution>> GetFinishedJobsEvolutionAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The null stands for the custom headers. The filter values are forwarded
                // unchanged, and when a nullable argument is left at its default the value is null
                // rather than any client-side default.
                using (var _result = await operations.GetFinishedJobsEvolutionWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The list comes straight from the deserialized body. Nothing here sorts or
                    // fills in its entries, so callers should not assume an order beyond what the
                    // server sends.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the running jobs evolution for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static IList<RunningJobsEvolution> GetRunningJobsEvolution(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper over GetRunningJobsEvolutionAsync. It has the same
                // argument order as the finished-jobs evolution call, so keep the two in step when
                // editing either one.
                return operations.GetRunningJobsEvolutionAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the running jobs evolution for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<IList<RunningJobsEvolution>> GetRunningJobsEvolutionAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The null stands for the custom headers, and the cancellation token is passed on.
                // The positional order must match the underlying method's parameter list.
                using (var _result = await operations.GetRunningJobsEvolutionWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized list is returned as received from the server. It is not
                    // copied or filtered on the client side.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets a *paginated table* of the job counts for the specified filters.
            /// </summary>
            /// <remarks>
            /// A process is considered pending if it has at least one job in `Pending`,
            /// `Resuming` or `Starting` states.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.PagedDataOfProcessJobsCounts GetProcessJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ProcessCountsTableSortableColumn? pagingorderBy = default(ProcessCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper. Its orderBy type is
                // ProcessCountsTableSortableColumn, which differs from the other table methods, so
                // a column value from one table's enum cannot be passed here.
                return operations.GetProcessJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets a *paginated table* of the job counts for the specified filters.
            /// </summary>
            /// <remarks>
            /// A process is considered pending if it has at least one job in `Pending`,
            /// `Resuming` or `Starting` states.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.PagedDataOfProcessJobsCounts> GetProcessJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ProcessCountsTableSortableColumn? pagingorderBy = default(ProcessCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Paging and filter values are forwarded by position. The int? and IList<long?>
                // pairs can be swapped without a compile error, which would silently change the
                // query. The null stands for the custom headers.
                using (var _result = await operations.GetProcessJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is returned before the response wrapper is disposed, and it stays
                    // valid afterwards.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets a *paginated table* of the process details for the specified filters.
            /// </summary>
            /// <remarks>
            /// A process is considered pending if it has at least one job in `Pending`,
            /// `Resuming` or `Starting` states.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.PagedDataOfProcessDetails GetProcessesTable(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ProcessTableSortableColumn? pagingorderBy = default(ProcessTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper over GetProcessesTableAsync. The sort column is typed
                // as ProcessTableSortableColumn, not the process-counts enum.
                return operations.GetProcessesTableAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets a *paginated table* of the process details for the specified filters.
            /// </summary>
            /// <remarks>
            /// A process is considered pending if it has at least one job in `Pending`,
            /// `Resuming` or `Starting` states.
            /// </remarks>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.PagedDataOfProcessDetails> GetProcessesTableAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ProcessTableSortableColumn? pagingorderBy = default(ProcessTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The positional order matches the underlying method. The null stands for the
                // custom headers, and the cancellation token is passed on so that cancelling it
                // aborts the request.
                using (var _result = await operations.GetProcessesTableWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized page is returned. The HTTP details are released when
                    // the using block ends.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the health state data for the specified processes. A process in this context is
            /// a release.
            /// </summary>
            /// <remarks>
            /// The process with ID `10` has the `Operational` health state. The process with ID
            /// `11` has the `Needs Attention` health state. Therefore, the tenant has the 'Needs
            /// Attention` health state.
            ///
            /// ```
            /// {
            ///   "tenant": {
            ///     "healthState": "Needs Attention"
            ///   },
            ///   "processes": [
            ///     {
            ///       "id": 10,
            ///       "healthState": "Operational",
            ///       "deltas": [
            ///         {
            ///           "fromHealthState": "Warning",
            ///           "toHealthState": "Operational",
            ///           "deltaTimestamp": "2019-07-01T08:46:12.61Z"
            ///         }
            ///       ],
            ///       "configuration": {
            ///         "isDegradedThroughputPerformance": false,
            ///         "hasDegradedQueuesPerformance": false,
            ///         "isJobCongestionTooHigh": false
            ///       }
            ///     },
            ///     {
            ///       "id": 11,
            ///       "healthState": "Needs Attention",
            ///       "deltas": [
            ///         {
            ///           "fromHealthState": "Operational",
            ///           "toHealthState": "Warning",
            ///           "deltaTimestamp": "2019-07-01T08:46:12.61Z"
            ///         }
            ///       ],
            ///       "configuration": {
            ///         "isDegradedThroughputPerformance": true,
            ///         "hasDegradedQueuesPerformance": true,
            ///         "isJobCongestionTooHigh": true
            ///       }
            ///     }
            ///   ]
            /// }
            /// ```
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.HealthStateDataOfProcessHealthStateData GetProcessesHealthState(this IJobsMonitoring operations, Models.ProcessesMonitoringFilters body = default(Models.ProcessesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper. Unlike the table methods, the filters travel as a
                // single body object rather than as separate query values, and that object may be
                // left null.
                return operations.GetProcessesHealthStateAsync(body, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the health state data for the specified processes. A process in this context is
            /// a release.
            /// </summary>
            /// <remarks>
            /// The process with ID `10` has the `Operational` health state. The process with ID
            /// `11` has the `Needs Attention` health state. Therefore, the tenant has the 'Needs
            /// Attention` health state.
            ///
            /// ```
            /// {
            ///   "tenant": {
            ///     "healthState": "Needs Attention"
            ///   },
            ///   "processes": [
            ///     {
            ///       "id": 10,
            ///       "healthState": "Operational",
            ///       "deltas": [
            ///         {
            ///           "fromHealthState": "Warning",
            ///           "toHealthState": "Operational",
            ///           "deltaTimestamp": "2019-07-01T08:46:12.61Z"
            ///         }
            ///       ],
            ///       "configuration": {
            ///         "isDegradedThroughputPerformance": false,
            ///         "hasDegradedQueuesPerformance": false,
            ///         "isJobCongestionTooHigh": false
            ///       }
            ///     },
            ///     {
            ///       "id": 11,
            ///       "healthState": "Needs Attention",
            ///       "deltas": [
            ///         {
            ///           "fromHealthState": "Operational",
            ///           "toHealthState": "Warning",
            ///           "deltaTimestamp": "2019-07-01T08:46:12.61Z"
            ///         }
            ///       ],
            ///       "configuration": {
            ///         "isDegradedThroughputPerformance": true,
            ///         "hasDegradedQueuesPerformance": true,
            ///         "isJobCongestionTooHigh": true
            ///       }
            ///     }
            ///   ]
            /// }
            /// ```
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.HealthStateDataOfProcessHealthStateData> GetProcessesHealthStateAsync(this IJobsMonitoring operations, Models.ProcessesMonitoringFilters body = default(Models.ProcessesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The body object is forwarded as given, and a null body is passed through as
                // null. The next null stands for the custom headers.
                using (var _result = await operations.GetProcessesHealthStateWithHttpMessagesAsync(body, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The health data is returned exactly as deserialized from the response.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets a *paginated table* of the scheduled job counts for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// </param>
            public static Models.PagedDataOfScheduledJobsCounts GetScheduledJobsCounts(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ScheduledCountsTableSortableColumn? pagingorderBy = default(ScheduledCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper. Its sort column is typed as
                // ScheduledCountsTableSortableColumn, and the same-typed paging pairs must not be
                // reordered.
                return operations.GetScheduledJobsCountsAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets a *paginated table* of the scheduled job counts for the specified filters.
            /// </summary>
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
            /// <para> Optional header.</para>
            /// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            /// </param>
            public static async System.Threading.Tasks.Task<Models.PagedDataOfScheduledJobsCounts> GetScheduledJobsCountsAsync(this IJobsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), ScheduledCountsTableSortableColumn? pagingorderBy = default(ScheduledCountsTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Arguments are forwarded by position, followed by a null for the custom headers
                // and the cancellation token.
                using (var _result = await operations.GetScheduledJobsCountsWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the page body is returned to the caller.
                    return _result.Body;
                }
            }
    }
}
