using Microsoft.Rest;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Web.Client20_4.Models;

namespace UiPath.Web.Client20_4
{
    /// <summary>
    /// Extension methods for Licensing.
    /// </summary>
    public static class LicensingExtensions
    {
            /// <summary>
            /// Helper method for Acquire
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dto'>
            /// </param>
            public static LicenseResult Acquire(this ILicensing operations, ConsumptionLicenseDto dto)
            {
                // Blocks the caller until the license acquisition completes, then returns the
                // server's result. Exceptions propagate unwrapped through
                // GetAwaiter().GetResult().
                return operations.AcquireAsync(dto).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Helper method for Acquire
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dto'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<LicenseResult> AcquireAsync(this ILicensing operations, ConsumptionLicenseDto dto, CancellationToken cancellationToken = default(CancellationToken))
            {
                // No custom headers are sent. The HTTP response wrapper is disposed on leaving the
                // block, so only the returned LicenseResult remains usable afterwards.
                using (var _result = await operations.AcquireWithHttpMessagesAsync(dto, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned as deserialized, with no null check added by this helper.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Helper method for Release
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dto'>
            /// </param>
            public static LicenseResult Release(this ILicensing operations, ConsumptionLicenseDto dto)
            {
                // Blocks until the release call completes. This mirrors Acquire and takes the same
                // dto type, so a caller can release with the same object it used to acquire.
                return operations.ReleaseAsync(dto).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Helper method for Release
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='dto'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<LicenseResult> ReleaseAsync(this ILicensing operations, ConsumptionLicenseDto dto, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response wrapper is disposed after the body is read. The cancellation token
                // is forwarded, so cancelling can abandon the request before a result arrives.
                using (var _result = await operations.ReleaseWithHttpMessagesAsync(dto, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned as deserialized, with no null check added by this helper.
                    return _result.Body;
                }
            }
    }
}
