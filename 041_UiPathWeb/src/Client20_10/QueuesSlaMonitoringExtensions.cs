using UiPath.Web.Client20_10.Models;
using Microsoft.Rest;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Web.Client20_10
{
    /// <summary>
    /// Extension methods for QueuesSlaMonitoring.
    /// </summary>
    public static class QueuesSlaMonitoringExtensions
    {
        /// <summary>
        /// Retrieves a paged list of queue SLA predictions overview
        /// </summary>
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
        public static HealthStateDataOfQueueSlaStatusOverviewRow GetQueueSlaPredictionOverviews(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueueSlaPredictionSortableColumn? pagingorderBy = default(QueueSlaPredictionSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
        {
            // Blocks the calling thread until the asynchronous call completes.
            // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
            // an AggregateException, so callers catch the same types as with the async method.
            // Every filter and paging argument is forwarded unchanged; a null value is passed
            // through, so it is left to the operations implementation how an omitted parameter is
            // sent. No cancellation token can be supplied here, so this call can only end by
            // completing or failing.
            return operations.GetQueueSlaPredictionOverviewsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Retrieves a paged list of queue SLA predictions overview
        /// </summary>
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
        public static async System.Threading.Tasks.Task<HealthStateDataOfQueueSlaStatusOverviewRow> GetQueueSlaPredictionOverviewsAsync(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueueSlaPredictionSortableColumn? pagingorderBy = default(QueueSlaPredictionSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Awaiting with ConfigureAwait(false) keeps the continuation off the caller's
            // synchronization context. The blocking wrapper depends on this: because the
            // continuation does not need the blocked thread, it can still finish. The null passed
            // before the token means no custom request headers are added beyond the organization
            // unit id.
            using (var _result = await operations.GetQueueSlaPredictionOverviewsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // Only the deserialized body is returned; status code, response headers and the
                // raw HTTP messages are dropped when the using block disposes the response
                // wrapper. Callers needing those must call the WithHttpMessages method themselves.
                // The body object stays usable after disposal since it is already materialized.
                return _result.Body;
            }
        }

        /// <summary>
        /// Retrieves a paged list of queue SLA predictions
        /// </summary>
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
        public static PagedDataOfQueueSlaPredictionRow GetQueueSlaPredictions(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueueSlaPredictionSortableColumn? pagingorderBy = default(QueueSlaPredictionSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
        {
            // Same blocking pattern as the overview call: waits on the async version and surfaces
            // its exceptions unwrapped. Arguments are forwarded in the same order as the async
            // signature, so reordering parameters in one method without the other would silently
            // shift values, since several neighbours share a type (int? for time frame, page size
            // and page number; IList<long?> for both entity id lists).
            return operations.GetQueueSlaPredictionsAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Retrieves a paged list of queue SLA predictions
        /// </summary>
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
        public static async System.Threading.Tasks.Task<PagedDataOfQueueSlaPredictionRow> GetQueueSlaPredictionsAsync(this IQueuesSlaMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), QueueSlaPredictionSortableColumn? pagingorderBy = default(QueueSlaPredictionSortableColumn?), SortDirection? pagingdirection = default(SortDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // Mirrors the overview request with the same argument list, but returns a paged row
            // collection rather than a health-state summary. The null argument again stands for no
            // extra custom headers, and the response wrapper is disposed once its body is read.
            using (var _result = await operations.GetQueueSlaPredictionsWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned body may be null if the service replies without content; it is
                // returned as is, without any check.
                return _result.Body;
            }
        }

    }
}
