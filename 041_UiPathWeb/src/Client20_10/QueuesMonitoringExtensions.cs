using Microsoft.Rest;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Web.Client20_10.Models;
using QueueRetryRate = UiPath.Web.Client20_4.Models.QueueRetryRate;
using QueuesMonitoringFilters = UiPath.Web.Client20_4.Models.QueuesMonitoringFilters;


namespace UiPath.Web.Client20_10
{
    /// <summary>
    /// Extension methods for QueuesMonitoring.
    /// </summary>
    public static class QueuesMonitoringExtensions
    {
            /// <summary>
            /// Gets the number of processed items (Completed item status) for all matched
            /// Queues, over a period of time
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static ProcessedItemsCounts GetProcessedItemsCounts(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The call blocks the calling thread until the request finishes.
                // GetAwaiter().GetResult() rethrows the original exception, such as an
                // HttpOperationException, rather than wrapping it in an AggregateException. No
                // token is passed, so this call cannot be cancelled.
                return operations.GetProcessedItemsCountsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the number of processed items (Completed item status) for all matched
            /// Queues, over a period of time
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ProcessedItemsCounts> GetProcessedItemsCountsAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context, which the blocking wrapper above would still be
                // holding. The null argument adds no custom headers to the request.
                using (var _result = await operations.GetProcessedItemsCountsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is returned from inside the using block. Disposal then releases the
                    // HTTP request and response messages, while the deserialized model stays with
                    // the caller. Body may be null if the server sent no content.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the evolution of processed items (Completed item status) for all
            /// matched Queues, historically
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static IList<ProcessedItemsEvolutionInfo> GetProcessedItemsEvolution(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks until the history arrives and rethrows the unwrapped exception.
                // There is no cancellation in this form, so use the Async overload where a token
                // is needed.
                return operations.GetProcessedItemsEvolutionAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the evolution of processed items (Completed item status) for all
            /// matched Queues, historically
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<ProcessedItemsEvolutionInfo>> GetProcessedItemsEvolutionAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) is needed because the synchronous wrapper blocks the
                // original context while it waits. Null is passed for custom headers.
                using (var _result = await operations.GetProcessedItemsEvolutionWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The list is the deserialized body and does not depend on the response that
                    // is disposed when the using block exits.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the dynamics evolution of a Queue: items created and items times
            /// distribution
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static QueueDynamics GetQueueDynamics(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // filtersentityId and filtersentityIds are separate arguments, a single long? and
                // a list, and both are forwarded unchanged. They must stay in this order to match
                // GetQueueDynamicsAsync.
                return operations.GetQueueDynamicsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the dynamics evolution of a Queue: items created and items times
            /// distribution
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<QueueDynamics> GetQueueDynamicsAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The single id comes before the include-subfolders flag, unlike in the counts
                // methods. Keep this order when adding or reordering parameters.
                using (var _result = await operations.GetQueueDynamicsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is handed out before the HTTP messages are disposed at the end of the
                    // using block.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the progress of a Queue: items created, items completion, items throughut
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static QueueItemsProgress GetQueueItemsProgress(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks until completion, has no cancellation and rethrows the first
                // exception unwrapped. The argument order mirrors GetQueueItemsProgressAsync.
                return operations.GetQueueItemsProgressAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the progress of a Queue: items created, items completion, items throughut
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<QueueItemsProgress> GetQueueItemsProgressAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The context is not captured, so the blocking wrapper cannot stall waiting for
                // it. Null means no custom headers are added.
                using (var _result = await operations.GetQueueItemsProgressWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read before the using block disposes the HTTP request and response
                    // messages.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the retry rate over a period for a specified queue.
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static IList<QueueRetryRate> GetQueueRetryRate(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is the blocking form of GetQueueRetryRateAsync. Faults surface as the
                // original exception, and the call cannot be cancelled.
                return operations.GetQueueRetryRateAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the retry rate over a period for a specified queue.
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<QueueRetryRate>> GetQueueRetryRateAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Filters travel as separate arguments in the same order as the other single-queue
                // calls. ConfigureAwait(false) keeps the continuation off the caller's context.
                using (var _result = await operations.GetQueueRetryRateWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized list is returned while the HTTP messages are disposed.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the health state of matched Queues
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static HealthStateDataOfQueueHealthStateData GetQueuesHealthState(this IQueuesMonitoring operations, QueuesMonitoringFilters body = default(QueuesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Unlike the other calls, the filters here travel as one QueuesMonitoringFilters
                // object. A null body is passed through unchanged, and this blocking form has no
                // cancellation.
                return operations.GetQueuesHealthStateAsync(body, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the health state of matched Queues
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<HealthStateDataOfQueueHealthStateData> GetQueuesHealthStateAsync(this IQueuesMonitoring operations, QueuesMonitoringFilters body = default(QueuesMonitoringFilters), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The body object and the organization-unit id are forwarded as given, with null
                // for custom headers. The continuation does not resume on the caller's context.
                using (var _result = await operations.GetQueuesHealthStateWithHttpMessagesAsync(body, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is taken before the response wrapper is disposed, so the caller keeps
                    // only the deserialized model.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the paged table with Queues information
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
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
            /// </param>
            public static PagedDataOfQueueDetailsRow GetQueuesTable(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueuesTableSortableColumn? pagingorderBy = default(QueuesTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The positional order here must match GetQueuesTableAsync.
                // filterstimeFrameMinutes and pagingtimeFrameMinutes share a type, as do
                // filtersentityIds and pagingentityIds, so a swap would not be caught at compile
                // time.
                return operations.GetQueuesTableAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the paged table with Queues information
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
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
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<PagedDataOfQueueDetailsRow> GetQueuesTableAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueuesTableSortableColumn? pagingorderBy = default(QueuesTableSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Both time-frame arguments are int? and both id lists are IList<long?>. A filters
                // value passed in a paging slot, or the reverse, still compiles, so this argument
                // order must match the WithHttpMessages signature exactly.
                using (var _result = await operations.GetQueuesTableWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets a Queue timing statistics information
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static QueueTiming GetQueueTiming(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks until the timing statistics arrive and rethrows the unwrapped
                // exception. No cancellation token can be supplied here.
                return operations.GetQueueTimingAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets a Queue timing statistics information
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<QueueTiming> GetQueueTimingAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The argument order matches the other single-queue calls, and null means no
                // custom headers. ConfigureAwait(false) keeps the synchronous wrapper from waiting
                // on a context it already holds.
                using (var _result = await operations.GetQueueTimingWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The model is returned and the using block then disposes the HTTP messages.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the number of remaining items to process (New, In Progress, and Retry
            /// item statuses) for all matched Queues
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static RemainingItemsCounts GetRemainingItemsCounts(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks until completion. Note that it takes filtersentityId, unlike
                // GetProcessedItemsCounts and GetUnprocessedItemsCounts, so those signatures are
                // not interchangeable.
                return operations.GetRemainingItemsCountsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the number of remaining items to process (New, In Progress, and Retry
            /// item statuses) for all matched Queues
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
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
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RemainingItemsCounts> GetRemainingItemsCountsAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) is needed because the synchronous wrapper blocks the
                // caller's thread. Null is passed for custom headers.
                using (var _result = await operations.GetRemainingItemsCountsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is returned before disposal of the response wrapper and is not tied to
                    // it.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the number of unprocessed items (Failed, Abandoned item statuses) for
            /// all matched Queues
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static UnprocessedItemsCounts GetUnprocessedItemsCounts(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is the blocking form with no cancellation. Like GetProcessedItemsCounts, it
                // has no single entity id argument.
                return operations.GetUnprocessedItemsCountsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the number of unprocessed items (Failed, Abandoned item statuses) for
            /// all matched Queues
            /// </summary>
            /// <remarks>
            /// Required permissions: <br/> QueueDefinitions.View and
            /// OrganizationUnits.View, depending on filters
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<UnprocessedItemsCounts> GetUnprocessedItemsCountsAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Four filter values are forwarded in declared order, with null for custom
                // headers. The continuation does not capture the caller's context.
                using (var _result = await operations.GetUnprocessedItemsCountsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized counts object is returned, and the HTTP messages are then
                    // disposed.
                    return _result.Body;
                }
            }

    }
}
