namespace UiPath.Web.Client19_10
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using HeartbeatPayload = UiPath.Web.Client20_10.Models.HeartbeatPayload;

    /// <summary>
    /// Extension methods for RobotsService.
    /// </summary>
    public static class RobotsServiceExtensions
    {
            /// <summary>
            /// Obsolete, will be remove on next release
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static HeartbeatResponse Heartbeat(this IRobotsService operations, HeartbeatPayload payload)
            {
                // Blocks the calling thread until the request finishes, so it can deadlock if
                // called on a thread with a single-threaded synchronization context that the
                // awaited work needs. GetAwaiter().GetResult() rethrows the original exception
                // rather than wrapping it in an AggregateException, so callers catch the same
                // exception types as with the async form.
                return operations.HeartbeatAsync(payload).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Obsolete, will be remove on next release
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<HeartbeatResponse> HeartbeatAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Passing null for the custom headers sends only the headers the service adds
                // itself. ConfigureAwait(false) keeps the continuation off the caller's context,
                // which is what lets the synchronous wrapper above block without waiting on that
                // context.
                using (var _result = await operations.HeartbeatWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the using block disposes the response, so the
                    // returned object stays usable after disposal. Only the HTTP response and
                    // request messages are released here.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void SubmitJobState(this IRobotsService operations, IList<HeartbeatDto> heartbeats)
            {
                // Has no return value; a failed call surfaces only as an exception thrown from the
                // underlying request.
                operations.SubmitJobStateAsync(heartbeats).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SubmitJobStateAsync(this IRobotsService operations, IList<HeartbeatDto> heartbeats, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SubmitJobStateWithHttpMessagesAsync(heartbeats, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<PublishedProcess> GetProcesses(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Same blocking pattern as the other synchronous wrappers; the identifier is
                // forwarded unchanged to the async method.
                return operations.GetProcessesAsync(identifier).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<IList<PublishedProcess>> GetProcessesAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response wrapper is disposed as soon as the list is returned, so the caller
                // keeps only the deserialized body.
                using (var _result = await operations.GetProcessesWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static RobotServiceResponse StartService(this IRobotsService operations, RobotServicePayload payload)
            {
                // Blocks until the start request completes and returns the parsed response body.
                return operations.StartServiceAsync(payload).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RobotServiceResponse> StartServiceAsync(this IRobotsService operations, RobotServicePayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Custom headers are always null here; callers that need extra headers must call
                // StartServiceWithHttpMessagesAsync directly.
                using (var _result = await operations.StartServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned before disposal so the response object outlives the HTTP message.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void StopService(this IRobotsService operations, HeartbeatPayload payload)
            {
                // Stopping takes the same payload type as Heartbeat, so a caller can reuse one
                // payload object for both calls.
                operations.StopServiceAsync(payload).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task StopServiceAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.StopServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static RobotDetailsDto BeginSession(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Blocks the calling thread until the session has been opened and its details
                // returned.
                return operations.BeginSessionAsync(identifier).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<RobotDetailsDto> BeginSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The session details come from the response body; the status code and headers are
                // discarded with the wrapper.
                using (var _result = await operations.BeginSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
                {
                    // Whatever was deserialized is passed through unchanged, with no check applied
                    // here.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void EndSession(this IRobotsService operations, RobotIdentifier identifier)
            {
                // EndSession takes the same identifier type as BeginSession, so the pair can be
                // driven with one value.
                operations.EndSessionAsync(identifier).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task EndSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static ConnectionData GetConnectionData(this IRobotsService operations, int tenantId, string domainName = default(string))
            {
                // domainName is optional and defaults to null; tenantId is always sent.
                return operations.GetConnectionDataAsync(tenantId, domainName).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<ConnectionData> GetConnectionDataAsync(this IRobotsService operations, int tenantId, string domainName = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // domainName is passed through as given, so a null default reaches the underlying
                // call unchanged.
                using (var _result = await operations.GetConnectionDataWithHttpMessagesAsync(tenantId, domainName, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned before the response wrapper is disposed.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void UploadScreenshot(this IRobotsService operations, Stream file, string robotKey, string jobKey)
            {
                // The stream is handed straight to the request; this wrapper neither rewinds nor
                // closes it, so the caller owns its position and lifetime.
                operations.UploadScreenshotAsync(file, robotKey, jobKey).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task UploadScreenshotAsync(this IRobotsService operations, Stream file, string robotKey, string jobKey, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.UploadScreenshotWithHttpMessagesAsync(file, robotKey, jobKey, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static IList<RobotCommand> SubmitHeartbeat(this IRobotsService operations, IList<HeartbeatDto> hbts)
            {
                // Obsolete, and marked so on both forms; calls compile with a warning.
                return operations.SubmitHeartbeatAsync(hbts).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async System.Threading.Tasks.Task<IList<RobotCommand>> SubmitHeartbeatAsync(this IRobotsService operations, IList<HeartbeatDto> hbts, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The returned command list is taken from the body before the response is
                // disposed.
                using (var _result = await operations.SubmitHeartbeatWithHttpMessagesAsync(hbts, null, cancellationToken).ConfigureAwait(false))
                {
                    // Passes the deserialized command list back as is.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static IList<PublishedProcess> GetAssociatedProcesses(this IRobotsService operations, string robotKey)
            {
                // Obsolete; the robot key string is forwarded unchanged.
                return operations.GetAssociatedProcessesAsync(robotKey).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async System.Threading.Tasks.Task<IList<PublishedProcess>> GetAssociatedProcessesAsync(this IRobotsService operations, string robotKey, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Disposes the HTTP response after reading the process list.
                using (var _result = await operations.GetAssociatedProcessesWithHttpMessagesAsync(robotKey, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned as deserialized, with no filtering applied here.
                    return _result.Body;
                }
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static IList<RobotDetailsDto> GetRobotMappings(this IRobotsService operations, string licenseKey, string machineName)
            {
                // Obsolete; both the license key and the machine name are required positional
                // arguments.
                return operations.GetRobotMappingsAsync(licenseKey, machineName).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async System.Threading.Tasks.Task<IList<RobotDetailsDto>> GetRobotMappingsAsync(this IRobotsService operations, string licenseKey, string machineName, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Both strings are passed in order to the underlying call; swapping them would
                // send the wrong value for each.
                using (var _result = await operations.GetRobotMappingsWithHttpMessagesAsync(licenseKey, machineName, null, cancellationToken).ConfigureAwait(false))
                {
                    // The mappings list is returned from the body before disposal.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Acquires a robot key for a machine key.
            /// </summary>
            /// <remarks>
            /// This method is obsolete. Will be eventually removed.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static void AcquireLicense(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Obsolete. Nothing is returned, so failure shows up only as an exception.
                operations.AcquireLicenseAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Acquires a robot key for a machine key.
            /// </summary>
            /// <remarks>
            /// This method is obsolete. Will be eventually removed.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async System.Threading.Tasks.Task AcquireLicenseAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.AcquireLicenseWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Releases a license
            /// </summary>
            /// <remarks>
            /// This method is obsolete. Will be eventually removed.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static void ReleaseLicense(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Obsolete. Blocks until the release request finishes.
                operations.ReleaseLicenseAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Releases a license
            /// </summary>
            /// <remarks>
            /// This method is obsolete. Will be eventually removed.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async System.Threading.Tasks.Task ReleaseLicenseAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.ReleaseLicenseWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
