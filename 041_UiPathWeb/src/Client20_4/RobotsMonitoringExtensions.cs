namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Models;
    /// <summary>
    /// Extension methods for RobotsMonitoring.
    /// </summary>
    public static class RobotsMonitoringExtensions
    {
            /// <summary>
            /// This API returns an object holding a collection of attributes. Each attribute
            /// holds values about the types of Robots selected for monitoring.
            /// </summary>
            /// <remarks>
            /// Each attribute has the `StatusCode` property, valid value of which can be 0, 1
            /// and 2. <br /> Explanation of what these values actually mean: <br /> Code `0` -
            /// healthy <br /> Code `1` - warnings <br /> Code `2` - issues <br /> Current code
            /// `200` is returned for success. <br /> The error codes `400`, `401` and `500` are
            /// returned for problems with the response generation. <br /> Full type of the
            /// return is `Task&lt;ApplicationResponse.DataResponseFor_RobotHealthStateStatsModel&gt;`
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// The filter used for processing the query.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static HealthStateDataRobotHealthStateData GetRobotsHealthState(this IRobotsMonitoring operations, RobotsMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks the calling thread until the request finishes. GetAwaiter().GetResult()
                // rethrows the original exception rather than wrapping it in an
                // AggregateException. No cancellation token can be passed from this form, so the
                // call cannot be cancelled. A null xUIPATHOrganizationUnitId queries all units the
                // user can reach, while 0 is a distinct value for orchestrator-level data, so the
                // two must not be treated as the same.
                return operations.GetRobotsHealthStateAsync(filters, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This API returns an object holding a collection of attributes. Each attribute
            /// holds values about the types of Robots selected for monitoring.
            /// </summary>
            /// <remarks>
            /// Each attribute has the `StatusCode` property, valid value of which can be 0, 1
            /// and 2. <br /> Explanation of what these values actually mean: <br /> Code `0` -
            /// healthy <br /> Code `1` - warnings <br /> Code `2` - issues <br /> Current code
            /// `200` is returned for success. <br /> The error codes `400`, `401` and `500` are
            /// returned for problems with the response generation. <br /> Full type of the
            /// return is `Task&lt;ApplicationResponse.DataResponseFor_RobotHealthStateStatsModel&gt;`
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filters'>
            /// The filter used for processing the query.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<HealthStateDataRobotHealthStateData> GetRobotsHealthStateAsync(this IRobotsMonitoring operations, RobotsMonitoringFilters filters, long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // ConfigureAwait(false) lets the continuation run on any thread instead of the
                // caller's captured context. The blocking wrapper above depends on this: it waits
                // on this task from the caller's thread, and that thread may be the only one able
                // to run a context-bound continuation.
                using (var _result = await operations.GetRobotsHealthStateWithHttpMessagesAsync(filters, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is read before the using block ends and the response is disposed. Only
                    // this value reaches the caller; status code and headers are dropped here, so
                    // callers who need them must use the WithHttpMessagesAsync form.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This API returns an object holding information about the number of Robots and jobs
            /// in different states.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static RobotsStateCounts GetRobotsStateCounts(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form. The arguments are positional, and filtersrobotType and
                // filterstimeFrameMinutes are both int?. Swapping them still compiles but sends
                // the wrong filters, so keep this order the same as in GetRobotsStateCountsAsync.
                return operations.GetRobotsStateCountsAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This API returns an object holding information about the number of Robots and jobs
            /// in different states.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RobotsStateCounts> GetRobotsStateCountsAsync(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Arguments are forwarded by position, in the declared order, with the
                // organization unit last before the null and the token. Two int? and a long? sit
                // next to each other here, so a reordering would not be caught by the compiler. A
                // null filtersentityIds is passed on unchanged.
                using (var _result = await operations.GetRobotsStateCountsWithHttpMessagesAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized body is returned. The response wrapper is disposed
                    // when the using block exits.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This returns a paginated array
            /// holding information about status of Robots.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. &lt;p /&gt; The query
            /// string can include sorting filters including &lt;i /&gt; isDescending &lt;/i /&gt;, &lt;i
            /// /&gt; orderBy &lt;/i /&gt;, pagination filters &lt;i /&gt; pageNo &lt;/i /&gt;, &lt;i /&gt;
            /// pageSize &lt;/i /&gt;, &lt;i /&gt; searchParam &lt;/i /&gt;, &lt;i /&gt; timeframeMinutes
            /// &lt;/i /&gt;. &lt;p /&gt; The item Issue in the response is calculated from number of
            /// problematic issues sorted by severity where value 0 means no issue.Severity is
            /// assigned in a way that job issues are more important than runtime issues. Issue
            /// Zero Severity Two Severity Four &lt;ul&gt;&lt;li&gt;No Issues: Issue value 0 -
            /// Green&lt;/li&gt;&lt;li&gt;Idle runtime: Issue value 1&lt;/li&gt;&lt;li&gt;Job running
            /// long: Issue value 2&lt;/li&gt;&lt;li&gt;Job running and Idle Runtime: Issue value
            /// 3&lt;/li&gt;&lt;li&gt;Job Faulted: Issue value 4&lt;/li&gt;&lt;li&gt;Job Faulted and
            /// running long: Issue value 5&lt;/li&gt;&lt;li&gt;Job Faulted, running long and
            /// Idle Runtime: Issue value 6 -
            /// Red&lt;/li&gt;&lt;/ul&gt;&lt;th&gt;&lt;/th&gt;&lt;tbody&gt;timeframeMinutes: Setting
            /// this value calculates job run time from a defined past moment: &lt;i&gt;utcNow -
            /// timeframeMinutes &lt;/i&gt; to &lt;i&gt;utcNow&lt;/i&gt;. Overrides the result from
            /// the &lt;i&gt;FilterModel&lt;/i&gt; type when defined.&lt;/tr&gt; Full type of the
            /// return is `ApplicationResponse.DataResponseFor_RobotTablePaginatedResultModel`
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static PagedDataRobotDetailsRow GetRobotsTable(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RobotSortingPaginationFilterOrderBy? pagingorderBy = default(RobotSortingPaginationFilterOrderBy?), RobotSortingPaginationFilterDirection? pagingdirection = default(RobotSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form with twelve positional arguments. filterstimeFrameMinutes and
                // pagingtimeFrameMinutes are both int?, and filtersentityIds and pagingentityIds
                // are both IList<long?>. The two members of each pair must stay in their own
                // slots, because a swap compiles without error. The remarks say the paging time
                // frame overrides the filter one when it is set.
                return operations.GetRobotsTableAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This returns a paginated array
            /// holding information about status of Robots.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. &lt;p /&gt; The query
            /// string can include sorting filters including &lt;i /&gt; isDescending &lt;/i /&gt;, &lt;i
            /// /&gt; orderBy &lt;/i /&gt;, pagination filters &lt;i /&gt; pageNo &lt;/i /&gt;, &lt;i /&gt;
            /// pageSize &lt;/i /&gt;, &lt;i /&gt; searchParam &lt;/i /&gt;, &lt;i /&gt; timeframeMinutes
            /// &lt;/i /&gt;. &lt;p /&gt; The item Issue in the response is calculated from number of
            /// problematic issues sorted by severity where value 0 means no issue.Severity is
            /// assigned in a way that job issues are more important than runtime issues. Issue
            /// Zero Severity Two Severity Four &lt;ul&gt;&lt;li&gt;No Issues: Issue value 0 -
            /// Green&lt;/li&gt;&lt;li&gt;Idle runtime: Issue value 1&lt;/li&gt;&lt;li&gt;Job running
            /// long: Issue value 2&lt;/li&gt;&lt;li&gt;Job running and Idle Runtime: Issue value
            /// 3&lt;/li&gt;&lt;li&gt;Job Faulted: Issue value 4&lt;/li&gt;&lt;li&gt;Job Faulted and
            /// running long: Issue value 5&lt;/li&gt;&lt;li&gt;Job Faulted, running long and
            /// Idle Runtime: Issue value 6 -
            /// Red&lt;/li&gt;&lt;/ul&gt;&lt;th&gt;&lt;/th&gt;&lt;tbody&gt;timeframeMinutes: Setting
            /// this value calculates job run time from a defined past moment: &lt;i&gt;utcNow -
            /// timeframeMinutes &lt;/i&gt; to &lt;i&gt;utcNow&lt;/i&gt;. Overrides the result from
            /// the &lt;i&gt;FilterModel&lt;/i&gt; type when defined.&lt;/tr&gt; Full type of the
            /// return is `ApplicationResponse.DataResponseFor_RobotTablePaginatedResultModel`
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<PagedDataRobotDetailsRow> GetRobotsTableAsync(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RobotSortingPaginationFilterOrderBy? pagingorderBy = default(RobotSortingPaginationFilterOrderBy?), RobotSortingPaginationFilterDirection? pagingdirection = default(RobotSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Forwards the filter group first, then the paging group, then the organization
                // unit, matching the interface's parameter order. pagingpageSize and pagingpageNo
                // are adjacent int? values, so reversing them would still compile and would
                // request the wrong page.
                using (var _result = await operations.GetRobotsTableWithHttpMessagesAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before disposal, so the returned page does not depend on
                    // the disposed response.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This returns a paginated array
            /// holding information about the runtimes status.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. The query string can
            /// include sorting filters including isDescending, orderBy pagination filters pageNo,
            /// pageSize, searchParam, timeframeMinutes.&lt;p /&gt; The item Issue in the response is
            /// calculated from number of problematic issues sorted by severity where value 0
            /// means no issue. Issue Zero Severity One - Green Severity Two Severity Four
            /// No Issues: Issue value 0 - Green Robot Poll Late: Issue value 1 Version &lt; 2019.4
            /// Robot Poll Late: Issue value 2 Version &gt;= 2019.4 Robot Poll Late: Issue value 3
            /// Version &gt;= 2019.10 Everything else (2 or  Does not support heartbeats,
            /// 6, 7, 10, 12, 14)
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static PagedDataRuntimeDetails GetRuntimesTable(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RuntimesSortingPaginationFilterOrderBy? pagingorderBy = default(RuntimesSortingPaginationFilterOrderBy?), RuntimesSortingPaginationFilterDirection? pagingdirection = default(RuntimesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Same shape as GetRobotsTable, but the sort and direction types are the
                // runtime-specific enums. The paired time-frame and entity-id arguments still
                // share types, so the argument order is the only thing keeping them apart.
                return operations.GetRuntimesTableAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This returns a paginated array
            /// holding information about the runtimes status.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. The query string can
            /// include sorting filters including isDescending, orderBy pagination filters pageNo,
            /// pageSize, searchParam, timeframeMinutes.&lt;p /&gt; The item Issue in the response is
            /// calculated from number of problematic issues sorted by severity where value 0
            /// means no issue. Issue Zero Severity One - Green Severity Two Severity Four
            /// No Issues: Issue value 0 - Green Robot Poll Late: Issue value 1 Version &lt; 2019.4
            /// Robot Poll Late: Issue value 2 Version &gt;= 2019.4 Robot Poll Late: Issue value 3
            /// Version &gt;= 2019.10 Everything else (2 or  Does not support heartbeats,
            /// 6, 7, 10, 12, 14)
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<PagedDataRuntimeDetails> GetRuntimesTableAsync(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), RuntimesSortingPaginationFilterOrderBy? pagingorderBy = default(RuntimesSortingPaginationFilterOrderBy?), RuntimesSortingPaginationFilterDirection? pagingdirection = default(RuntimesSortingPaginationFilterDirection?), string pagingsearchParam = default(string), int? pagingpageSize = default(int?), int? pagingpageNo = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Positional forwarding in the interface's order. Leaving every paging value null
                // sends no sort or page choice from this side.
                using (var _result = await operations.GetRuntimesTableWithHttpMessagesAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, pagingorderBy, pagingdirection, pagingsearchParam, pagingpageSize, pagingpageNo, pagingtimeFrameMinutes, pagingentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the deserialized page. The wrapper holding status and headers is
                    // disposed on exit.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This API endpoint counts runtimes per state and returns
            /// the value in an aggregated object.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. And &lt;b&gt; isDeleted
            /// = false &lt;/b&gt; is used for &lt;b&gt; Connected, Disconnected, Active, Inactive, Available &lt;/b&gt;.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static RuntimesCounts GetRuntimesCounts(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form without cancellation. Its argument order is the same as
                // GetRobotsStateCounts, and the same int?/long? ordering risk applies.
                return operations.GetRuntimesCountsAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This API endpoint counts runtimes per state and returns
            /// the value in an aggregated object.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. And &lt;b&gt; isDeleted
            /// = false &lt;/b&gt; is used for &lt;b&gt; Connected, Disconnected, Active, Inactive, Available &lt;/b&gt;.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='filtersrobotType'>
            /// </param>
            /// <param name='filtersenvironmentId'>
            /// </param>
            /// <param name='filterstimeFrameMinutes'>
            /// </param>
            /// <param name='filtersentityIds'>
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RuntimesCounts> GetRuntimesCountsAsync(this IRobotsMonitoring operations, int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Forwards in the declared order. ConfigureAwait(false) keeps the blocking wrapper
                // from needing the caller's context.
                using (var _result = await operations.GetRuntimesCountsWithHttpMessagesAsync(filtersrobotType, filtersenvironmentId, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is taken before the using block disposes the response.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This returns an object
            /// holding information about the status, version, name, and other
            /// parameters of Robots.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. TheisDescending,
            /// orderByquery string can include sorting filters including, and pagination filters
            /// pageNo, pageSize,searchParam. The itemIssue in the response is calculated from
            /// number of problematic issues sorted by severity.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static RobotDetails GetRobotDetails(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form. The argument shape differs from the table calls: filtersentityId
                // is a single long? and filtersincludeSubfolders is a bool?, so these per-robot
                // calls are not interchangeable with the robotType/environmentId ones.
                return operations.GetRobotDetailsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This returns an object
            /// holding information about the status, version, name, and other
            /// parameters of Robots.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. TheisDescending,
            /// orderByquery string can include sorting filters including, and pagination filters
            /// pageNo, pageSize,searchParam. The itemIssue in the response is calculated from
            /// number of problematic issues sorted by severity.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RobotDetails> GetRobotDetailsAsync(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // filtersentityId (long?) sits next to filtersentityIds (IList<long?>). Their
                // types differ, so a swap would fail to compile, but filterstimeFrameMinutes must
                // still stay in third place.
                using (var _result = await operations.GetRobotDetailsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the body is returned, and the response is disposed on exit.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This returns an object
            /// holding information about the current job timing.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static CurrentJobTiming GetRobotCurrentJobTiming(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form with no token, so a slow server holds the calling thread until the
                // HTTP client gives up.
                return operations.GetRobotCurrentJobTimingAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This returns an object
            /// holding information about the current job timing.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<CurrentJobTiming> GetRobotCurrentJobTimingAsync(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Forwards in the declared order, with ConfigureAwait(false) for the sake of the
                // blocking wrapper.
                using (var _result = await operations.GetRobotCurrentJobTimingWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before disposal.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This returns an object
            /// holding information about the queue items.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. And &lt;b&gt; SuccessfulCount
            /// &lt;/b&gt; is total running count of items and &lt;b&gt; FailedCount &lt;/b&gt; is total count of
            /// items with faulted status.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static RobotQueueItemsStats GetRobotQueueItemsStats(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form. Same four filter arguments as GetRobotDetails, in the same order.
                return operations.GetRobotQueueItemsStatsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This returns an object
            /// holding information about the queue items.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation. And &lt;b&gt; SuccessfulCount
            /// &lt;/b&gt; is total running count of items and &lt;b&gt; FailedCount &lt;/b&gt; is total count of
            /// items with faulted status.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RobotQueueItemsStats> GetRobotQueueItemsStatsAsync(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Positional forwarding. A null filtersincludeSubfolders is sent as not set, not
                // as false.
                using (var _result = await operations.GetRobotQueueItemsStatsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the deserialized stats. The response wrapper is disposed.
                    return _result.Body;
                }
            }
 
            /// <summary>
            /// This endpoint returns the current state of the selected Robot based on metrics
            /// recorded for its jobs.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            public static RobotJobsStats GetRobotJobsStats(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocking form. GetAwaiter().GetResult() surfaces the first exception directly.
                return operations.GetRobotJobsStatsAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }
 
            /// <summary>
            /// This endpoint returns the current state of the selected Robot based on metrics
            /// recorded for its jobs.
            /// </summary>
            /// <remarks>
            /// Current &lt;b /&gt; code 200 is returned for success. The error codes 400, 401 and
            /// 500 are returned for problems with the response generation.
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
            /// The organization unit id to query data from. A value of 0 is orchestrator
            /// specific data, a null value will query data for all organization units the user
            /// has access to.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RobotJobsStats> GetRobotJobsStatsAsync(this IRobotsMonitoring operations, long? filtersentityId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Forwards in the declared order. The caller's cancellationToken is passed through
                // unchanged.
                using (var _result = await operations.GetRobotJobsStatsWithHttpMessagesAsync(filtersentityId, filtersincludeSubfolders, filterstimeFrameMinutes, filtersentityIds, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response.
                    return _result.Body;
                }
            }
    }
}
