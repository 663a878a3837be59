namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for ErrorLogsMonitoring.
    /// </summary>
    public static class ErrorLogsMonitoringExtensions
    {
            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// List of error ids
            /// </param>
            public static BulkOperationResponseDtoOfInt64 DismissErrorsBulk(this IErrorLogsMonitoring operations, IList<long?> body = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks the calling thread until the asynchronous call finishes.
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException, so callers catch the same HttpOperationException or
                // SerializationException that the async form would raise. Calling this from a
                // thread with a single-threaded synchronization context stays workable only
                // because the async form awaits with ConfigureAwait(false).
                return operations.DismissErrorsBulkAsync(body, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// List of error ids
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<BulkOperationResponseDtoOfInt64> DismissErrorsBulkAsync(this IErrorLogsMonitoring operations, IList<long?> body = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) lets the continuation run on any thread pool thread, which
                // keeps the blocking wrapper from deadlocking when it is called on a UI or classic
                // ASP.NET thread. The null argument passes no custom request headers. The using
                // block disposes the HttpOperationResponse, and with it the underlying request and
                // response messages, once the body has been read.
                using (var _result = await operations.DismissErrorsBulkWithHttpMessagesAsync(body, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is already deserialized before the response is disposed, so
                    // returning it from inside the using block is valid. It may be null when the
                    // server sends an empty body. A null body list sends no ids, and the server
                    // decides how that is handled.
                    return _result.Body;
                }
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='pagingafterTimeStamp'>
            /// A time stamp used to skip error logs that were generated before the time
            /// stamp.
            /// </param>
            /// <param name='pagingafterId'>
            /// An error log Id used to skip error logs that have an Id smaller than this
            /// error log.
            /// </param>
            /// <param name='pagingbeforeTimeStamp'>
            /// A time stamp used to skip error logs that were generated after the time
            /// stamp.
            /// </param>
            /// <param name='pagingbeforeId'>
            /// An error log Id used to skip error logs that have an Id greater than this
            /// error log
            /// </param>
            /// <param name='paginglimit'>
            /// A value representing the number of items to return.
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// A value representing the time granularity of the item to return.
            /// </param>
            public static IList<ErrorLog> GetErrorLogsForProcesses(this IErrorLogsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Arguments are forwarded by position, so their order must match the async
                // signature exactly. Several neighbours share a type: filtersenvironmentId,
                // pagingafterId and pagingbeforeId are long?, and filterstimeFrameMinutes,
                // paginglimit and pagingtimeFrameMinutes are int?. Swapping two of these still
                // compiles but sends the wrong query values. Every filter and paging value
                // defaults to null, which leaves that value to the server.
                return operations.GetErrorLogsForProcessesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='pagingafterTimeStamp'>
            /// A time stamp used to skip error logs that were generated before the time
            /// stamp.
            /// </param>
            /// <param name='pagingafterId'>
            /// An error log Id used to skip error logs that have an Id smaller than this
            /// error log.
            /// </param>
            /// <param name='pagingbeforeTimeStamp'>
            /// A time stamp used to skip error logs that were generated after the time
            /// stamp.
            /// </param>
            /// <param name='pagingbeforeId'>
            /// An error log Id used to skip error logs that have an Id greater than this
            /// error log
            /// </param>
            /// <param name='paginglimit'>
            /// A value representing the number of items to return.
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// A value representing the time granularity of the item to return.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ErrorLog>> GetErrorLogsForProcessesAsync(this IErrorLogsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The after and before pairs bound a page from both sides: after skips entries
                // older than the given time stamp or with a smaller Id, and before skips newer or
                // larger ones. Passing the last entry of one page as the after pair fetches the
                // next page. A null list is returned as is, so callers should check for null
                // before enumerating.
                using (var _result = await operations.GetErrorLogsForProcessesWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='pagingafterTimeStamp'>
            /// A time stamp used to skip error logs that were generated before the time
            /// stamp.
            /// </param>
            /// <param name='pagingafterId'>
            /// An error log Id used to skip error logs that have an Id smaller than this
            /// error log.
            /// </param>
            /// <param name='pagingbeforeTimeStamp'>
            /// A time stamp used to skip error logs that were generated after the time
            /// stamp.
            /// </param>
            /// <param name='pagingbeforeId'>
            /// An error log Id used to skip error logs that have an Id greater than this
            /// error log
            /// </param>
            /// <param name='paginglimit'>
            /// A value representing the number of items to return.
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// A value representing the time granularity of the item to return.
            /// </param>
            public static IList<ErrorLog> GetErrorLogsForQueues(this IErrorLogsMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The queue form takes no environment filter, so its first positional argument is
                // filtersincludeSubfolders. Code moved over from the process form must drop
                // filtersenvironmentId rather than shift the remaining arguments, or the values
                // would land on the wrong parameters.
                return operations.GetErrorLogsForQueuesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='pagingafterTimeStamp'>
            /// A time stamp used to skip error logs that were generated before the time
            /// stamp.
            /// </param>
            /// <param name='pagingafterId'>
            /// An error log Id used to skip error logs that have an Id smaller than this
            /// error log.
            /// </param>
            /// <param name='pagingbeforeTimeStamp'>
            /// A time stamp used to skip error logs that were generated after the time
            /// stamp.
            /// </param>
            /// <param name='pagingbeforeId'>
            /// An error log Id used to skip error logs that have an Id greater than this
            /// error log
            /// </param>
            /// <param name='paginglimit'>
            /// A value representing the number of items to return.
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// A value representing the time granularity of the item to return.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ErrorLog>> GetErrorLogsForQueuesAsync(this IErrorLogsMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The same disposal and context rules apply here as in the process query. Only the
                // deserialized list outlives the using block.
                using (var _result = await operations.GetErrorLogsForQueuesWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='pagingafterTimeStamp'>
            /// A time stamp used to skip error logs that were generated before the time
            /// stamp.
            /// </param>
            /// <param name='pagingafterId'>
            /// An error log Id used to skip error logs that have an Id smaller than this
            /// error log.
            /// </param>
            /// <param name='pagingbeforeTimeStamp'>
            /// A time stamp used to skip error logs that were generated after the time
            /// stamp.
            /// </param>
            /// <param name='pagingbeforeId'>
            /// An error log Id used to skip error logs that have an Id greater than this
            /// error log
            /// </param>
            /// <param name='paginglimit'>
            /// A value representing the number of items to return.
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// A value representing the time granularity of the item to return.
            /// </param>
            public static IList<ErrorLog> GetErrorLogsForRobots(this IErrorLogsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // The robot form starts with filtersrobotType and has no filtersincludeSubfolders.
                // Both filtersrobotType and filterstimeFrameMinutes are int?, so passing them in
                // the wrong order compiles but sends swapped values.
                return operations.GetErrorLogsForRobotsAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Scopes required: Jobs.View
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='pagingafterTimeStamp'>
            /// A time stamp used to skip error logs that were generated before the time
            /// stamp.
            /// </param>
            /// <param name='pagingafterId'>
            /// An error log Id used to skip error logs that have an Id smaller than this
            /// error log.
            /// </param>
            /// <param name='pagingbeforeTimeStamp'>
            /// A time stamp used to skip error logs that were generated after the time
            /// stamp.
            /// </param>
            /// <param name='pagingbeforeId'>
            /// An error log Id used to skip error logs that have an Id greater than this
            /// error log
            /// </param>
            /// <param name='paginglimit'>
            /// A value representing the number of items to return.
            /// </param>
            /// <param name='pagingtimeFrameMinutes'>
            /// A value representing the time granularity of the item to return.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ErrorLog>> GetErrorLogsForRobotsAsync(this IErrorLogsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The same disposal and context rules apply here as in the process query.
                // Cancelling the token ends the request with an OperationCanceledException and
                // returns no partial list.
                using (var _result = await operations.GetErrorLogsForRobotsWithHttpMessagesAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

    }
}
