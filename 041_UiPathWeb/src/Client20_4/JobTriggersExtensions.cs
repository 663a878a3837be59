namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for JobTriggers.
    /// </summary>
    public static class JobTriggersExtensions
    {
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='expand'>
            /// Expands related entities inline. Specify multiple items in a comma-separated
            /// list.
            /// </param>
            /// <param name='filter'>
            /// Restricts the set of items returned. The maximum number of expressions is 100.
            /// </param>
            /// <param name='select'>
            /// Limits the properties returned from the result.
            /// </param>
            /// <param name='orderby'>
            /// Specifies the order in which items are returned. The maximum number of
            /// expressions is 5.
            /// </param>
            /// <param name='top'>
            /// Specifies the maximum number of items returned from the result.
            /// </param>
            /// <param name='skip'>
            /// Specifies the number of items to be skipped and not returned from the result.
            /// </param>
            /// <param name='count'>
            /// Specifies whether inline count should be included in the return result.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            public static ODataValueIEnumerableJobTriggerDto Get(this IJobTriggers operations, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // Blocks on the async query. All OData options are optional, and a null option is
                // forwarded as null rather than replaced with a default. The server enforces the
                // limits stated for filter and orderby, and none are checked here.
                return operations.GetAsync(expand, filter, select, orderby, top, skip, count, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='expand'>
            /// Expands related entities inline. Specify multiple items in a comma-separated
            /// list.
            /// </param>
            /// <param name='filter'>
            /// Restricts the set of items returned. The maximum number of expressions is 100.
            /// </param>
            /// <param name='select'>
            /// Limits the properties returned from the result.
            /// </param>
            /// <param name='orderby'>
            /// Specifies the order in which items are returned. The maximum number of
            /// expressions is 5.
            /// </param>
            /// <param name='top'>
            /// Specifies the maximum number of items returned from the result.
            /// </param>
            /// <param name='skip'>
            /// Specifies the number of items to be skipped and not returned from the result.
            /// </param>
            /// <param name='count'>
            /// Specifies whether inline count should be included in the return result.
            /// </param>
            /// <param name='xUIPATHOrganizationUnitId'>
            /// Organization unit identifier. This header should be send for tenant scoped resources.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<ODataValueIEnumerableJobTriggerDto> GetAsync(this IJobTriggers operations, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Null custom headers mean only the organization unit header is added.
                // ConfigureAwait(false) keeps the synchronous Get from deadlocking on a captured
                // context. Top and skip are passed as given, and no local range check is made.
                using (var _result = await operations.GetWithHttpMessagesAsync(expand, filter, select, orderby, top, skip, count, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // When count is true, the inline count travels inside this body. It is lost
                    // only if the caller ignores it.
                    return _result.Body;
                }
            }

    }
}
