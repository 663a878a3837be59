using Microsoft.Rest;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Web.Client20_4.Models;

namespace UiPath.Web.Client20_4
{
    /// <summary>
    /// Extension methods for LicensesRuntime.
    /// </summary>
    public static class LicensesRuntimeExtensions
    {
            /// <summary>
            /// Helper method for GetLicensesRuntimeByRobottype
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='robotType'>
            /// </param>
            /// <param name='expand'>
            /// OData Expand Expression
            /// </param>
            /// <param name='filter'>
            /// OData Filter Expression
            /// </param>
            /// <param name='select'>
            /// OData Select Expression
            /// </param>
            /// <param name='orderby'>
            /// OData Orderby Expression
            /// </param>
            /// <param name='top'>
            /// Number of records to return in each payload page
            /// </param>
            /// <param name='skip'>
            /// Number of records to skip from the beginning
            /// </param>
            /// <param name='count'>
            /// Total count of records.
            /// </param>
            public static ODataValueIEnumerableLicenseRuntimeDto GetLicensesRuntimeByRobottype(this ILicensesRuntime operations, string robotType, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?))
            {
                // Blocks the calling thread until the async call finishes. The awaited helper uses
                // ConfigureAwait(false), so its continuation does not need the caller's
                // synchronization context. Exceptions surface unwrapped rather than inside an
                // AggregateException, because GetAwaiter().GetResult() is used instead of Result
                // or Wait.
                return operations.GetLicensesRuntimeByRobottypeAsync(robotType, expand, filter, select, orderby, top, skip, count).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Helper method for GetLicensesRuntimeByRobottype
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='robotType'>
            /// </param>
            /// <param name='expand'>
            /// OData Expand Expression
            /// </param>
            /// <param name='filter'>
            /// OData Filter Expression
            /// </param>
            /// <param name='select'>
            /// OData Select Expression
            /// </param>
            /// <param name='orderby'>
            /// OData Orderby Expression
            /// </param>
            /// <param name='top'>
            /// Number of records to return in each payload page
            /// </param>
            /// <param name='skip'>
            /// Number of records to skip from the beginning
            /// </param>
            /// <param name='count'>
            /// Total count of records.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<ODataValueIEnumerableLicenseRuntimeDto> GetLicensesRuntimeByRobottypeAsync(this ILicensesRuntime operations, string robotType, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The null argument sends no custom headers. The response wrapper is disposed when
                // the using block exits, which releases the HTTP request and response. Only the
                // deserialized body outlives it. Optional OData arguments left at their null
                // defaults are passed through unchanged.
                using (var _result = await operations.GetLicensesRuntimeByRobottypeWithHttpMessagesAsync(robotType, expand, filter, select, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body is returned as deserialized. This helper adds no check of its own for
                    // an empty or null payload, so callers must handle a null result themselves.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Helper method for ToggleEnabledByKey
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='toggleMachineLicenseParameters'>
            /// </param>
            public static void ToggleEnabledByKey(this ILicensesRuntime operations, string key, ToggleMachineLicenseParameters toggleMachineLicenseParameters)
            {
                // Blocks until the toggle request completes. Server errors raised by the async
                // call surface here as direct exceptions, and no result is returned. Callers on a
                // thread with a single-threaded synchronization context still hold that thread for
                // the whole round trip.
                operations.ToggleEnabledByKeyAsync(key, toggleMachineLicenseParameters).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Helper method for ToggleEnabledByKey
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='key'>
            /// </param>
            /// <param name='toggleMachineLicenseParameters'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task ToggleEnabledByKeyAsync(this ILicensesRuntime operations, string key, ToggleMachineLicenseParameters toggleMachineLicenseParameters, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.ToggleEnabledByKeyWithHttpMessagesAsync(key, toggleMachineLicenseParameters, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
