namespace UiPath.Web.Client20_4
{
    using Models;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Rest;

    /// <summary>
    /// Extension methods for QueuesSlaMonitoring.
    /// </summary>
    public static class QueuesSlaMonitoringExtensions
    {
            /// <summary>
            /// Gets the SLA prediction summary for one or more queues entities within a
            /// time frame starting from now
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// Optional filter, only consider queue entities from subfolders of the current
            /// organization unit. Default value is True
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// Optional filter, the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='filtersentityIds'>
            /// Optional filter for the queues
            /// </param>
            /// <param name='pagingorderBy'>
            /// Optional parameter. Sort by the NoncompliantPercentage, SLA or EntityName
            /// </param>
            /// <param name='pagingdirection'>
            /// Optional parameter. Sort ascending (Asc) or descending (Desc)
            /// </param>
            /// <param name='pagingsearchParam'>
            /// Optional parameter. Filter rows by Queue Entity name containing the searched
            /// value
            /// </param>
            /// <param name='pagingpageSize'>
            /// Optional parameter. Set how many rows to return per page. Minimum value is 1,
            /// maximum value is 50
            /// </param>
            /// <param name='pagingpageNo'>
            /// Optional parameter. Set which page to return. Default value is 1
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// Optional parameter, the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='pagingentityIds'>
            /// Optional parameter for the queues
            /// </param>
        /// <param name="xUIPATHOrganizationUnitId">
        /// Required if request executed within the scope of a user. For robot tokens there is always a tenant and no organization unit. In that case header is not required.
        /// </param>
            public static PagedDataQueueSlaPredictionRow GetQueueSlaPredictions(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks the calling thread until the request completes.
                // GetAwaiter().GetResult() rethrows the original exception, such as an
                // HttpOperationException or a serialization failure, rather than wrapping it in an
                // AggregateException as .Result or Wait() would. This overload takes no
                // cancellation token, so the request runs to completion or failure. Callers who
                // need to cancel should use the Async variant.
                return operations.GetQueueSlaPredictionsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the SLA prediction summary for one or more queues entities within a
            /// time frame starting from now
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// Optional filter, only consider queue entities from subfolders of the current
            /// organization unit. Default value is True
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// Optional filter, the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='filtersentityIds'>
            /// Optional filter for the queues
            /// </param>
            /// <param name='pagingorderBy'>
            /// Optional parameter. Sort by the NoncompliantPercentage, SLA or EntityName
            /// </param>
            /// <param name='pagingdirection'>
            /// Optional parameter. Sort ascending (Asc) or descending (Desc)
            /// </param>
            /// <param name='pagingsearchParam'>
            /// Optional parameter. Filter rows by Queue Entity name containing the searched
            /// value
            /// </param>
            /// <param name='pagingpageSize'>
            /// Optional parameter. Set how many rows to return per page. Minimum value is 1,
            /// maximum value is 50
            /// </param>
            /// <param name='pagingpageNo'>
            /// Optional parameter. Set which page to return. Default value is 1
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// Optional parameter, the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='pagingentityIds'>
            /// Optional parameter for the queues
            /// </param>
        /// <param name="xUIPATHOrganizationUnitId">
        /// Required if request executed within the scope of a user. For robot tokens there is always a tenant and no organization unit. In that case header is not required.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
            public static async Task<PagedDataQueueSlaPredictionRow> GetQueueSlaPredictionsAsync(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // As in the overview call, the argument list is positional. The time frame and
                // entity ID filters appear twice, once under filters and once under paging, and
                // both copies are forwarded unchanged. Neither is merged with or overrides the
                // other here, so any precedence between them is decided by the server. The null is
                // the custom-headers argument. ConfigureAwait(false) is what allows
                // GetQueueSlaPredictions to block on this task from a thread that owns a
                // synchronization context.
                using (var _result = await operations.GetQueueSlaPredictionsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body has already been deserialized by the time the awaited call returns.
                    // Returning it from inside the using block is therefore fine: disposing the
                    // response wrapper releases the HTTP request and response messages, but the
                    // model object stays usable. Status code and response headers are dropped at
                    // this point. Callers who need them must call
                    // GetQueueSlaPredictionsWithHttpMessagesAsync directly.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets the SLA prediction overviews for one or more queues entities within a
            /// time frame starting from now
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// Optional filter, only consider queue entities from subfolders of the current
            /// organization unit. Default value is True
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// Optional filter, the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='filtersentityIds'>
            /// Optional filter for the queues
            /// </param>
            /// <param name='pagingorderBy'>
            /// Optional parameter. Sort by the NoncompliantPercentage, SLA or EntityName
            /// </param>
            /// <param name='pagingdirection'>
            /// Optional parameter. Sort ascending (Asc) or descending (Desc)
            /// </param>
            /// <param name='pagingsearchParam'>
            /// Optional parameter. Filter rows by Queue Entity name containing the searched
            /// value
            /// </param>
            /// <param name='pagingpageSize'>
            /// Optional parameter. Set how many rows to return per page. Minimum value is 1,
            /// maximum value is 50
            /// </param>
            /// <param name='pagingpageNo'>
            /// Optional parameter. Set which page to return. Default value is 1
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// Optional parameter. the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='pagingentityIds'>
            /// Optional parameter for the queues
            /// </param>
        /// <param name="xUIPATHOrganizationUnitId">
        /// Required if request executed within the scope of a user. For robot tokens there is always a tenant and no organization unit. In that case header is not required.
        /// </param>
            public static HealthStateDataQueueSlaStatusOverviewRow GetQueueSlaPredictionOverviews(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This blocks until the overview request finishes and surfaces the original
                // exception unwrapped through GetAwaiter().GetResult(). There is no cancellation
                // token in this overload, so the call cannot be abandoned once started. Every
                // optional argument left at its default is forwarded as null, and the server then
                // applies its documented defaults, for example a 60 minute time frame and page 1.
                return operations.GetQueueSlaPredictionOverviewsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the SLA prediction overviews for one or more queues entities within a
            /// time frame starting from now
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersincludeSubfolders'>
            /// Optional filter, only consider queue entities from subfolders of the current
            /// organization unit. Default value is True
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// Optional filter, the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='filtersentityIds'>
            /// Optional filter for the queues
            /// </param>
            /// <param name='pagingorderBy'>
            /// Optional parameter. Sort by the NoncompliantPercentage, SLA or EntityName
            /// </param>
            /// <param name='pagingdirection'>
            /// Optional parameter. Sort ascending (Asc) or descending (Desc)
            /// </param>
            /// <param name='pagingsearchParam'>
            /// Optional parameter. Filter rows by Queue Entity name containing the searched
            /// value
            /// </param>
            /// <param name='pagingpageSize'>
            /// Optional parameter. Set how many rows to return per page. Minimum value is 1,
            /// maximum value is 50
            /// </param>
            /// <param name='pagingpageNo'>
            /// Optional parameter. Set which page to return. Default value is 1
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// Optional parameter. the number of minutes to look backward starting from now
            /// while computing the SLA predictions. Default value is 60
            /// </param>
            /// <param name='pagingentityIds'>
            /// Optional parameter for the queues
            /// </param>
        /// <param name="xUIPATHOrganizationUnitId">
        /// Required if request executed within the scope of a user. For robot tokens there is always a tenant and no organization unit. In that case header is not required.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
            public static async Task<HealthStateDataQueueSlaStatusOverviewRow> GetQueueSlaPredictionOverviewsAsync(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> filtersentityIds = default(System.Collections.Generic.IList<long?>), QueueSlaMonitoringSortingPaginationFilterOrderBy? pagingorderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? pagingdirection = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> pagingentityIds = default(System.Collections.Generic.IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The arguments are passed by position. Several neighbours share a type:
                // pagingpageSize, pagingpageNo and pagingtimeFrameMinutes are all int?, and
                // filtersentityIds and pagingentityIds are both IList<long?>. Swapping any two of
                // them would still compile but send the wrong query values, so this order must
                // match GetQueueSlaPredictionOverviewsWithHttpMessagesAsync exactly. The null
                // fills the custom-headers slot, so no extra headers beyond the organization unit
                // header are added. ConfigureAwait(false) keeps the continuation off the caller's
                // synchronization context, which lets the blocking wrapper above wait on this task
                // without needing that context to be free.
                using (var _result = await operations.GetQueueSlaPredictionOverviewsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized overview is handed back before the using block disposes the
                    // underlying HTTP messages. Only the body survives, and the status code and
                    // headers are discarded. A null body is returned as is, without any check.
                    return _result.Body;
                }
            }
    }
}
