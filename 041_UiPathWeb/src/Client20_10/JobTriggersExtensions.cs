using Microsoft.Rest;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Web.Client20_10.Models;
using Newtonsoft.Json;

namespace UiPath.Web.Client20_10
{
    /// <summary>
    /// Extension methods for JobTriggers.
    /// </summary>
    public static class JobTriggersExtensions
    {
            /// <param name='operations'>
			/// The operations group for this extension method.
			/// </param>
			/// <param name='expand'>
			/// Indicates the related entities to be represented inline. The maximum
            /// expansion depth is 2.
			/// </param>
			/// <param name='filter'>
			/// Restricts the set of items returned. The maximum number of expressions is
            /// 100.
			/// </param>
			/// <param name='select'>
			/// Limits the properties returned from the result. The maximum number of members
            /// is 100.
			/// </param>
			/// <param name='orderby'>
			/// Specifies the order in which items are returned. The maximum number of
            /// expressions is 5.
			/// </param>
			/// <param name='top'>
			/// Limits the number of items returned from a collection. The maximum value is
            /// 1000.
			/// </param>
			/// <param name='skip'>
			/// Excludes the specified number of items of the queried collection from the
            /// result. The maximum value is 10000.
			/// </param>
			/// <param name='count'>
			/// Indicates whether the total count of items within a collection are returned
            /// in the result.
			/// </param>
			/// <param name='xUIPATHOrganizationUnitId'>
			/// <para> Optional header.</para>
			/// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
			/// </param>
			public static Models.ODataValueOfIEnumerableOfJobTriggerDto Get(this IJobTriggers operations, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), long? xUIPATHOrganizationUnitId = default(long?))
            {
                // This is a blocking wrapper over GetAsync. The OData options are passed as raw
                // strings and are not checked here, so limits such as top of at most 1000 or skip
                // of at most 10000 are left for the server to enforce.
                return operations.GetAsync(expand, filter, select, orderby, top, skip, count, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
			/// The operations group for this extension method.
			/// </param>
			/// <param name='expand'>
			/// Indicates the related entities to be represented inline. The maximum
            /// expansion depth is 2.
			/// </param>
			/// <param name='filter'>
			/// Restricts the set of items returned. The maximum number of expressions is
            /// 100.
			/// </param>
			/// <param name='select'>
			/// Limits the properties returned from the result. The maximum number of members
            /// is 100.
			/// </param>
			/// <param name='orderby'>
			/// Specifies the order in which items are returned. The maximum number of
            /// expressions is 5.
			/// </param>
			/// <param name='top'>
			/// Limits the number of items returned from a collection. The maximum value is
            /// 1000.
			/// </param>
			/// <param name='skip'>
			/// Excludes the specified number of items of the queried collection from the
            /// result. The maximum value is 10000.
			/// </param>
			/// <param name='count'>
			/// Indicates whether the total count of items within a collection are returned
            /// in the result.
			/// </param>
			/// <param name='xUIPATHOrganizationUnitId'>
			/// <para> Optional header.</para>
			/// <para> The ID of the organization unit (folder) into which to search for the
            /// requested resources. This value overrides the selected folder in the Orchestrator UI. </para>
			/// <param name='cancellationToken'>
			/// The cancellation token.
			/// </param>
			/// </param>
			public static async System.Threading.Tasks.Task<Models.ODataValueOfIEnumerableOfJobTriggerDto> GetAsync(this IJobTriggers operations, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), long? xUIPATHOrganizationUnitId = default(long?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The argument order must match the underlying method. The expand, filter, select
                // and orderby values are all strings, so swapping any two of them would compile
                // and silently send the wrong query option. The null stands for the custom
                // headers.
                using (var _result = await operations.GetWithHttpMessagesAsync(expand, filter, select, orderby, top, skip, count, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
                {
                    // The OData wrapper is returned. The trigger items are inside it rather than
                    // returned as a bare list.
                    return _result.Body;
                }
            }
    }
}
