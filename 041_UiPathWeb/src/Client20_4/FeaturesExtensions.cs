using System.Threading.Tasks;
using UiPath.Web.Client20_4;
using UiPath.Web.Client20_4.Models;

namespace UiPath.Web.Client20_4
{
    /// <summary>
    /// Extension methods for Features.
    /// </summary>
    public static class FeaturesExtensions
    {
        /// <summary>
            /// Gets the features definitions which can be applied for a given object
            /// type.
            /// </summary>
        /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>

        public static ODataValueIEnumerableFeatureDefinitionDto GetFeatureDefinitions(this IFeatures operations)
            {
                // Blocks the calling thread until the request finishes and uses a default token,
                // so the call cannot be cancelled. GetResult rethrows the original exception
                // rather than wrapping it in an AggregateException.
                return operations.GetFeatureDefinitionsAsync(default(System.Threading.CancellationToken)).GetAwaiter().GetResult();
            }

        /// <summary>
            /// Gets the features definitions which can be applied for a given object
            /// type.
            /// </summary>
        /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
        /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>

        public static async Task<ODataValueIEnumerableFeatureDefinitionDto> GetFeatureDefinitionsAsync(this IFeatures operations, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // Passing null for the custom headers means no extra request headers are sent.
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context, which is what lets the blocking wrappers wait on this task without
                // deadlocking a UI or ASP.NET thread.
                using (var _result = await operations.GetFeatureDefinitionsWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before leaving the using block, which disposes the HTTP
                    // response and request; only the deserialized body object is handed back, so
                    // callers never own or dispose the response.
                    return _result.Body;
                }
            }

        /// <summary>
            /// Save the features received as argument.
            /// </summary>
        /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
        /// <param name='updateBulkFeaturesParameters'>
            /// </param>

        public static void UpdateFeaturesBulk(this IFeatures operations, UpdateBulkFeaturesParameters updateBulkFeaturesParameters = default(UpdateBulkFeaturesParameters))
            {
                // The parameters default to null, so a call with no argument still issues the
                // request; nothing is returned, and a failed save surfaces only as an exception.
                operations.UpdateFeaturesBulkAsync(updateBulkFeaturesParameters, default(System.Threading.CancellationToken)).GetAwaiter().GetResult();
            }

        /// <summary>
            /// Save the features received as argument.
            /// </summary>
        /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
        /// <param name='updateBulkFeaturesParameters'>
            /// </param>
        /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>

        public static async Task UpdateFeaturesBulkAsync(this IFeatures operations, UpdateBulkFeaturesParameters updateBulkFeaturesParameters = default(UpdateBulkFeaturesParameters), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                (await operations.UpdateFeaturesBulkWithHttpMessagesAsync(updateBulkFeaturesParameters, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

        /// <summary>
            /// Gets the features names and values for tenants.
            /// </summary>
        /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
        /// <param name='featureSettingsGetBulk'>
            /// The filters to be applied.
            /// </param>

        public static ODataValueIEnumerableFeatureValuesPerTenantDto GetFeatureValuesPerTenantBulk(this IFeatures operations, FeatureSettingsGetBulk featureSettingsGetBulk)
            {
                // Same blocking pattern as the other wrappers: no cancellation, and exceptions
                // surface unwrapped.
                return operations.GetFeatureValuesPerTenantBulkAsync(featureSettingsGetBulk, default(System.Threading.CancellationToken)).GetAwaiter().GetResult();
            }

        /// <summary>
            /// Gets the features names and values for tenants.
            /// </summary>
        /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
        /// <param name='featureSettingsGetBulk'>
            /// The filters to be applied.
            /// </param>
        /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>

        public static async Task<ODataValueIEnumerableFeatureValuesPerTenantDto> GetFeatureValuesPerTenantBulkAsync(this IFeatures operations, FeatureSettingsGetBulk featureSettingsGetBulk, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
            {
                // The filters are passed through unchanged; any check on them is left to the
                // WithHttpMessages call this method wraps.
                using (var _result = await operations.GetFeatureValuesPerTenantBulkWithHttpMessagesAsync(featureSettingsGetBulk, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the body survives the disposal of the response at the end of this
                    // block.
                    return _result.Body;
                }
            }

    }
}
