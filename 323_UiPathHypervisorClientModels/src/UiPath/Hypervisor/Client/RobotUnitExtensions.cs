namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for RobotUnit.
    /// </summary>
    public static class RobotUnitExtensions
    {
            /// <summary>
            /// Invoke function GetRobotUnitPricing
            /// </summary>
            /// <remarks>
            /// Required permissions: Akuma.RobotUnit.Pricing.Read
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='select'>
            /// Select properties to be returned.
            /// </param>
            /// <param name='expand'>
            /// Expand related entities.
            /// </param>
            /// <param name='filter'>
            /// Filter items by property values.
            /// </param>
            /// <param name='orderby'>
            /// Order items by property values.
            /// </param>
            /// <param name='top'>
            /// The maximum number of items in the underlying collection to return. If the maximum
            /// page size is defined, the service returns the minimum of the two.
            /// </param>
            /// <param name='skip'>
            /// The number of items in the queried collection to be skipped and not included in the
            /// result. If the value exceeds the collection count, the service returns an empty
            /// collection.
            /// </param>
            /// <param name='count'>
            /// Indicates whether the total count of items within a collection are returned in the
            /// result.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.ODataValueOfIEnumerableOfRobotUnitPricing> GetRobotUnitPricingAsync(this IRobotUnit operations, string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Every query option is passed through unchanged and in the order the underlying
                // method declares. Reordering these arguments would silently swap same-typed
                // values, such as filter with orderby or top with skip, without any compile error.
                // Each option defaults to null, so a bare call requests the collection with no
                // query options set. No custom headers are sent.
                using (var _result = await operations.GetRobotUnitPricingWithHttpMessagesAsync(select, expand, filter, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
                {
                    // The result is the OData envelope of pricing entries. When count is true, the
                    // total count travels in this envelope rather than in the HTTP response, so it
                    // survives the disposal of the response.
                    return _result.Body;
                }
            }
            /// <summary>
            /// Invoke function GetRobotUnitUsage
            /// </summary>
            /// <remarks>
            /// Required permissions: None
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='select'>
            /// Select properties to be returned.
            /// </param>
            /// <param name='expand'>
            /// Expand related entities.
            /// </param>
            /// <param name='filter'>
            /// Filter items by property values.
            /// </param>
            /// <param name='orderby'>
            /// Order items by property values.
            /// </param>
            /// <param name='top'>
            /// The maximum number of items in the underlying collection to return. If the maximum
            /// page size is defined, the service returns the minimum of the two.
            /// </param>
            /// <param name='skip'>
            /// The number of items in the queried collection to be skipped and not included in the
            /// result. If the value exceeds the collection count, the service returns an empty
            /// collection.
            /// </param>
            /// <param name='count'>
            /// Indicates whether the total count of items within a collection are returned in the
            /// result.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Hypervisor.Client.Models.ODataValueOfIEnumerableOfRobotUnitUsage> GetRobotUnitUsageAsync(this IRobotUnit operations, string select = default(string), string expand = default(string), string filter = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // This call has the same argument order and null defaults as the pricing query,
                // and the same risk that same-typed arguments could be swapped without a compile
                // error. For example, top 10 with skip 20 asks for the third page of ten usage
                // entries. Per the parameter notes, a skip past the end yields an empty collection
                // rather than an error.
                using (var _result = await operations.GetRobotUnitUsageWithHttpMessagesAsync(select, expand, filter, orderby, top, skip, count, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returns the OData envelope of usage entries after the HTTP response has been
                    // released. Callers needing headers must use the WithHttpMessages variant.
                    return _result.Body;
                }
            }
    }
}
