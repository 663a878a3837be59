namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for QueuesMonitoring.
    /// </summary>
    public static class QueuesMonitoringExtensions
    {
            /// <summary>
            /// Queues dynamic health state
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues dynamic health state
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            public static HealthStateDataQueueHealthStateData GetQueuesHealthState(this IQueuesMonitoring operations, QueuesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Sync-over-async wrapper. GetAwaiter().GetResult() rethrows the original
                // exception, for example HttpOperationException, instead of wrapping it in an
                // AggregateException, so callers catch the same types as with the async form. It
                // blocks the calling thread until the request completes and offers no
                // cancellation, since the async call gets the default token.
                return operations.GetQueuesHealthStateAsync(filters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Queues dynamic health state
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues dynamic health state
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<HealthStateDataQueueHealthStateData> GetQueuesHealthStateAsync(this IQueuesMonitoring operations, QueuesMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context. The blocking wrapper relies on this so that waiting on a UI or classic
                // ASP.NET context does not deadlock. Null is passed for the custom headers
                // dictionary, so only the organization unit header is added by this helper.
                using (var _result = await operations.GetQueuesHealthStateWithHttpMessagesAsync(filters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The response wrapper is disposed on leaving the using block, which releases
                    // the underlying HTTP messages. Only the already deserialized Body is
                    // returned, so status code and response headers are not available to callers
                    // of this helper.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Queues unprocessed items dynamics
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues unprocessed items dynamics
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
                // This blocks on the async form. Any parameter left at its default is passed on as
                // null, not as false, zero or an empty list.
                return operations.GetUnprocessedItemsCountsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Queues unprocessed items dynamics
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues unprocessed items dynamics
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
            public static async System.Threading.Tasks.Task<UnprocessedItemsCounts> GetUnprocessedItemsCountsAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Custom headers are always null here. Callers needing extra headers or the raw
                // response must call the WithHttpMessages method directly.
                using (var _result = await operations.GetUnprocessedItemsCountsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body leaves this method; the HTTP response is disposed
                    // on return.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Queues processed items dynamics
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues processed items dynamics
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
                // This blocks the calling thread and runs without a cancellation token. Exceptions
                // surface unwrapped, the same as from the async form.
                return operations.GetProcessedItemsCountsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Queues processed items dynamics
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues processed items dynamics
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
            public static async System.Threading.Tasks.Task<ProcessedItemsCounts> GetProcessedItemsCountsAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // ConfigureAwait(false) is needed for the blocking wrapper to avoid deadlocking on
                // a single-threaded synchronization context.
                using (var _result = await operations.GetProcessedItemsCountsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body outlives the disposed response because it was deserialized before
                    // disposal.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Queues processed items evolution
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues processed items evolution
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
                // This blocks on the async call. The returned list comes straight from the
                // response body and is not copied here.
                return operations.GetProcessedItemsEvolutionAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Queues processed items evolution
            /// </summary>
            /// <remarks>
            /// Queues &gt; Queues processed items evolution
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
            public static async System.Threading.Tasks.Task<IList<ProcessedItemsEvolutionInfo>> GetProcessedItemsEvolutionAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // No custom headers are sent. Cancellation works only through this async overload,
                // not the blocking one.
                using (var _result = await operations.GetProcessedItemsEvolutionWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The list in Body is returned as-is after the response wrapper is disposed.
                    return _result.Body;
                }
            }

            /// <summary>
            /// get list of queues those satisfy filter criteria
            /// </summary>
            /// <remarks>
            /// be aware! timeFrameMinutes value inside filters should be the same with timeFrameMinutes in pagination.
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
            public static PagedDataQueueDetailsRow GetQueuesTable(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueuesSortingPaginationFilterOrderBy? pagingorderBy = default(QueuesSortingPaginationFilterOrderBy?), QueuesSortingPaginationFilterDirection? pagingdirection = default(QueuesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks on the async table call and keeps the same eleven-argument order.
                // With three int? and two IList<long?> parameters side by side, reordering them
                // here would compile silently and send page size, page number or time frame to the
                // wrong query value.
                return operations.GetQueuesTableAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// get list of queues those satisfy filter criteria
            /// </summary>
            /// <remarks>
            /// be aware! timeFrameMinutes value inside filters should be the same with timeFrameMinutes in pagination.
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
            public static async System.Threading.Tasks.Task<PagedDataQueueDetailsRow> GetQueuesTableAsync(this IQueuesMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueuesSortingPaginationFilterOrderBy? pagingorderBy = default(QueuesSortingPaginationFilterOrderBy?), QueuesSortingPaginationFilterDirection? pagingdirection = default(QueuesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Both the filter time frame and the paging time frame are passed through
                // unchanged, and neither is checked against the other. The remarks above require
                // them to hold the same value, so callers must set pagingtimeFrameMinutes equal to
                // filterstimeFrameMinutes; for example, 60 and 60, not 60 and 1440. Argument order
                // must match the WithHttpMessages signature exactly, because several neighbouring
                // parameters share a type (three int? values and two IList<long?>) and a swap
                // would still compile.
                using (var _result = await operations.GetQueuesTableWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is the deserialized page of rows. It stays valid after the using block
                    // releases the HTTP request and response messages.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get Queue timing by queue. If no entityIds is sent, then consolidated info for all queues will be returned
            /// </summary>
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
                // This blocks on the async call. filtersentityId and filtersentityIds are separate
                // values and both are forwarded unchanged. Per the summary, leaving the entity id
                // list unset yields consolidated timing for all queues.
                return operations.GetQueueTimingAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get Queue timing by queue. If no entityIds is sent, then consolidated info for all queues will be returned
            /// </summary>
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
            public static async System.Threading.Tasks.Task<QueueTiming> GetQueueTimingAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The single id and the id list travel side by side and share a long type family,
                // so their order relative to the WithHttpMessages signature must be preserved.
                using (var _result = await operations.GetQueueTimingWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized timing object is returned; status and headers are
                    // dropped with the disposed response.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get Queue progress based on imposed SLA. If no entityIds is sent, then
            /// consolidated info for all queues will be returned
            /// </summary>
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
                // This blocks the caller until the SLA progress request finishes. There is no
                // cancellation in this form.
                return operations.GetQueueItemsProgressAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get Queue progress based on imposed SLA. If no entityIds is sent, then
            /// consolidated info for all queues will be returned
            /// </summary>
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
            public static async System.Threading.Tasks.Task<QueueItemsProgress> GetQueueItemsProgressAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Null custom headers and ConfigureAwait(false) follow the same pattern as the
                // other calls, so the blocking overload stays deadlock-free on UI contexts.
                using (var _result = await operations.GetQueueItemsProgressWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body stays usable after disposal of the HTTP response wrapper.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get Queue dynamics. If no entityIds is sent, then consolidated
            /// info for all queues will be returned
            /// </summary>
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
                // This blocks on the async dynamics call. An unset entity id list means
                // consolidated data for all queues, as the summary states.
                return operations.GetQueueDynamicsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get Queue dynamics. If no entityIds is sent, then consolidated
            /// info for all queues will be returned
            /// </summary>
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
            public static async System.Threading.Tasks.Task<QueueDynamics> GetQueueDynamicsAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Arguments are forwarded in signature order with no extra headers; the
                // cancellation token is honoured only here.
                using (var _result = await operations.GetQueueDynamicsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized dynamics object is returned to the caller.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get Queue retry rate ratio evolution. If no entityIds is sent,
            /// then consolidated info for all queues will be returned
            /// </summary>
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
                // This blocks on the async call. The result is a list of retry rate entries
                // returned directly from the body.
                return operations.GetQueueRetryRateAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get Queue retry rate ratio evolution. If no entityIds is sent,
            /// then consolidated info for all queues will be returned
            /// </summary>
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
            public static async System.Threading.Tasks.Task<IList<QueueRetryRate>> GetQueueRetryRateAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // ConfigureAwait(false) keeps the blocking wrapper from deadlocking on a captured
                // synchronization context.
                using (var _result = await operations.GetQueueRetryRateWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The list is returned after the response wrapper is disposed; it is not
                    // copied.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Get Queue remaining items counts
            /// </summary>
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
                // This blocks the calling thread and uses no cancellation token. Unset parameters
                // are forwarded as null.
                return operations.GetRemainingItemsCountsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Get Queue remaining items counts
            /// </summary>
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
            public static async System.Threading.Tasks.Task<RemainingItemsCounts> GetRemainingItemsCountsAsync(this IQueuesMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // No custom headers are sent; the organization unit id is the only scoping value
                // added by this helper.
                using (var _result = await operations.GetRemainingItemsCountsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized counts outlive the disposed HTTP response.
                    return _result.Body;
                }
            }

    }
}
