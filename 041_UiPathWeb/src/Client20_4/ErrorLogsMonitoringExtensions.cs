/*
 * Exposes the error-log monitoring operations as extension methods on IErrorLogsMonitoring, each
 * in a blocking form and an awaitable form. The blocking form forwards every argument unchanged to
 * its async twin and waits on it. The async twin calls the matching WithHttpMessagesAsync member
 * with null custom headers and the caller's cancellation token, disposes the returned response
 * wrapper, and hands back only its Body. Three query families differ only in their leading filter
 * arguments: robots take a robot type and an environment, processes take an environment and a
 * subfolder flag, and queues take only the subfolder flag. A fourth pair sends a bulk dismissal
 * for a list of entity ids.
 */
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
    /// Extension methods for ErrorLogsMonitoring.
    /// </summary>
    public static class ErrorLogsMonitoringExtensions
    {
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<ErrorLog> GetErrorLogsForRobots(this IErrorLogsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks the calling thread until the async call finishes;
                // GetAwaiter().GetResult() rethrows the task's original exception instead of
                // wrapping it in an AggregateException, so callers catch the same exception types
                // as with the async form. Arguments are passed by position, and many share the
                // type int? or long?, so swapping two here would compile and silently send a value
                // to the wrong query parameter.
                return operations.GetErrorLogsForRobotsAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ErrorLog>> GetErrorLogsForRobotsAsync(this IErrorLogsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null is passed for the custom-headers argument, so this overload cannot add
                // extra request headers; callers who need them must call the WithHttpMessagesAsync
                // member directly. ConfigureAwait(false) keeps the continuation off the caller's
                // synchronization context, which lets the blocking wrapper wait on this task
                // without deadlocking on a single-threaded context such as a UI thread.
                using (var _result = await operations.GetErrorLogsForRobotsWithHttpMessagesAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read before the using block disposes the response wrapper, because
                    // the return expression is evaluated before Dispose runs; the status code and
                    // response headers are dropped at this point.
                    return _result.Body;
                }
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<ErrorLog> GetErrorLogsForProcesses(this IErrorLogsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Same blocking pattern as the robots query; the leading filters here are the
                // environment id and the include-subfolders flag in place of a robot type.
                return operations.GetErrorLogsForProcessesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ErrorLog>> GetErrorLogsForProcessesAsync(this IErrorLogsMonitoring operations, long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Mirrors the robots call: null custom headers, the caller's token, and
                // ConfigureAwait(false) for the same blocking-wrapper reason.
                using (var _result = await operations.GetErrorLogsForProcessesWithHttpMessagesAsync(filtersenvironmentId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized list leaves this method; the HTTP details go with the
                    // disposed wrapper.
                    return _result.Body;
                }
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<ErrorLog> GetErrorLogsForQueues(this IErrorLogsMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Queue queries take no environment or robot-type filter, so the argument list
                // starts at the subfolder flag; positional callers moving from the process
                // overload must account for the shorter list.
                return operations.GetErrorLogsForQueuesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<ErrorLog>> GetErrorLogsForQueuesAsync(this IErrorLogsMonitoring operations, bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Forwards the shorter queue argument list in the same order, followed by null
                // headers and the caller's token.
                using (var _result = await operations.GetErrorLogsForQueuesWithHttpMessagesAsync(filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, pagingafterTimeStamp, pagingafterId, pagingbeforeTimeStamp, pagingbeforeId, paginglimit, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // As with the other queries, Body is returned before the wrapper is disposed.
                    return _result.Body;
                }
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static BulkOperationResponseDtoInt64 DismissErrorsBulk(this IErrorLogsMonitoring operations, IList<long?> entityIds, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // entityIds has no default, so it is the one required argument in this pair
                // besides the operations group; the organization-unit id stays optional.
                return operations.DismissErrorsBulkAsync(entityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
    
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<BulkOperationResponseDtoInt64> DismissErrorsBulkAsync(this IErrorLogsMonitoring operations, IList<long?> entityIds, long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // No check on an empty or null id list happens here; the list goes to the
                // WithHttpMessagesAsync member as given, with null custom headers and the caller's
                // token.
                using (var _result = await operations.DismissErrorsBulkWithHttpMessagesAsync(entityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The caller receives only the bulk-operation response body; as in the
                    // queries, the HTTP status and headers are discarded once Body is returned.
                    return _result.Body;
                }
            }
    
    }
}
