namespace UiPath.Web.Client20_10
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Extension methods for Licensing.
    /// </summary>
    public static class LicensingExtensions
    {
            /// <remarks>
            /// Acquires a license for the specifyied Machine and Process.
            ///
            ///Consumes 1 license
            ///
            ///Required roles: View Robots
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static UiPath.Web.Client20_10.Models.LicenseResultDto Acquire(this ILicensing operations, UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto))
            {
                // Blocks the calling thread until the request finishes. This works because the
                // async form uses ConfigureAwait(false), so its continuation never needs the
                // caller's synchronization context. Removing that would make this call deadlock on
                // a UI or ASP.NET request thread.
                return operations.AcquireAsync(body).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Acquires a license for the specifyied Machine and Process.
            ///
            ///Consumes 1 license
            ///
            ///Required roles: View Robots
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client20_10.Models.LicenseResultDto> AcquireAsync(this ILicensing operations, UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null sends no extra request headers. ConfigureAwait(false) lets the
                // continuation run on any pool thread, which is what keeps the blocking Acquire
                // from deadlocking.
                using (var _result = await operations.AcquireWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response wrapper and
                    // its HTTP message, so the returned object stays valid after disposal. A null
                    // body is sent as is and yields no license object.
                    return _result.Body;
                }
            }

            /// <remarks>
            /// Releases a previously acquired machine license for the robot session.
            ///
            ///Required roles: View Robots
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static UiPath.Web.Client20_10.Models.LicenseResultDto Release(this ILicensing operations, UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto))
            {
                // Blocks the calling thread on the async release. It relies on ReleaseAsync never
                // capturing the caller's context, which ConfigureAwait(false) ensures.
                return operations.ReleaseAsync(body).GetAwaiter().GetResult();
            }

            /// <remarks>
            /// Releases a previously acquired machine license for the robot session.
            ///
            ///Required roles: View Robots
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<UiPath.Web.Client20_10.Models.LicenseResultDto> ReleaseAsync(this ILicensing operations, UiPath.Web.Client20_10.Models.ConsumptionLicenseDto body = default(UiPath.Web.Client20_10.Models.ConsumptionLicenseDto), CancellationToken cancellationToken = default(CancellationToken))
            {
                // No custom headers are sent, and cancellation passes straight through to the HTTP
                // call. A cancelled token ends the await with an exception rather than a result.
                using (var _result = await operations.ReleaseWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized body is returned before the response is disposed. Callers
                    // get only the DTO and never the raw HTTP response.
                    return _result.Body;
                }
            }

    }
}
