using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.Web.Client18_4.Models;
using HeartbeatPayload = UiPath.Web.Client20_10.Models.HeartbeatPayload;

namespace UiPath.Web.Client18_4
{
    /// <summary>
    /// Extension methods for RobotsService.
    /// </summary>
    public static class RobotsServiceExtensions
    {
            /// <summary>
            /// Submit heartbeats in json format and sends back robot commands.
            /// </summary>
            /// <remarks>
            /// This operation is deprecated. Kept for backward compatibility. Please
            /// use the new Heartbeat operation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='hbts'>
            /// The list of heartbeats.
            /// </param>
            [Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static IList<RobotCommand> SubmitHeartbeat(this IRobotsService operations, IList<HeartbeatDto> hbts)
            {
                // The caller's thread blocks until the awaitable call completes.
                // GetAwaiter().GetResult() rethrows the original exception, such as an
                // HttpOperationException or SerializationException, instead of wrapping it in an
                // AggregateException the way Result or Wait would. There is no cancellation token,
                // so the call cannot be cancelled.
                return operations.SubmitHeartbeatAsync(hbts).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Submit heartbeats in json format and sends back robot commands.
            /// </summary>
            /// <remarks>
            /// This operation is deprecated. Kept for backward compatibility. Please
            /// use the new Heartbeat operation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='hbts'>
            /// The list of heartbeats.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async Task<IList<RobotCommand>> SubmitHeartbeatAsync(this IRobotsService operations, IList<HeartbeatDto> hbts, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) lets the rest of this method run on a pool thread instead
                // of the caller's synchronization context. The blocking wrappers depend on this:
                // without it, a caller on a UI or classic ASP.NET context that blocks in GetResult
                // would wait for a continuation queued to the thread it is holding, and would
                // deadlock. The null argument sends no extra request headers.
                using (var _result = await operations.SubmitHeartbeatWithHttpMessagesAsync(hbts, null, cancellationToken).ConfigureAwait(false))
                {
                    // The body was already deserialized into objects before the response wrapper
                    // is disposed, so returning it from inside the using block is sound. Disposing
                    // releases the underlying HTTP request and response messages as soon as the
                    // body has been read.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Submit heartbeat to Orchestrator
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// The heartbeat payload.
            /// </param>
            public static HeartbeatResponse Heartbeat(this IRobotsService operations, HeartbeatPayload payload)
            {
                // This blocks until the heartbeat round trip finishes. Any failure surfaces as the
                // original exception type rather than an AggregateException.
                return operations.HeartbeatAsync(payload).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Submit heartbeat to Orchestrator
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// The heartbeat payload.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<HeartbeatResponse> HeartbeatAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) keeps the blocking Heartbeat wrapper from deadlocking on a
                // single-threaded synchronization context. The null argument means no custom
                // headers are added.
                using (var _result = await operations.HeartbeatWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
                {
                    // The response is disposed once this returns. Only the deserialized
                    // HeartbeatResponse outlives this call, not the raw HTTP message.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Submit job status to orchestrator.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='heartbeats'>
            /// The heartbeats payload.
            /// </param>
            public static void SubmitJobState(this IRobotsService operations, IList<HeartbeatDto> heartbeats)
            {
                // No result is returned, but the call still blocks until the server answers.
                // Failures are rethrown to the caller unwrapped.
                operations.SubmitJobStateAsync(heartbeats).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Submit job status to orchestrator.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='heartbeats'>
            /// The heartbeats payload.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task SubmitJobStateAsync(this IRobotsService operations, IList<HeartbeatDto> heartbeats, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SubmitJobStateWithHttpMessagesAsync(heartbeats, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Gets processes associated with the robot.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier body object.
            /// </param>
            public static IList<PublishedProcess> GetProcesses(this IRobotsService operations, RobotIdentifier identifier)
            {
                // This blocks on the awaitable version. Exceptions arrive unwrapped, and this form
                // cannot be cancelled.
                return operations.GetProcessesAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets processes associated with the robot.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier body object.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<PublishedProcess>> GetProcessesAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) avoids capturing the caller's context, which the blocking
                // GetProcesses wrapper needs to avoid a deadlock. The null argument adds no custom
                // headers.
                using (var _result = await operations.GetProcessesWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
                {
                    // The process list is already materialized, so it stays valid after the HTTP
                    // response is disposed.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets robot associated processes. Obsolete. We've keeping it for
            /// backward compatibility.
            /// </summary>
            /// <remarks>
            /// This operation is deprecated. Kept for backward compatibility. Please
            /// use the new GetProcesses operation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='robotKey'>
            /// </param>
            [Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static IList<PublishedProcess> GetAssociatedProcesses(this IRobotsService operations, string robotKey)
            {
                // This blocks until the call completes, and rethrows its original exception.
                return operations.GetAssociatedProcessesAsync(robotKey).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets robot associated processes. Obsolete. We've keeping it for
            /// backward compatibility.
            /// </summary>
            /// <remarks>
            /// This operation is deprecated. Kept for backward compatibility. Please
            /// use the new GetProcesses operation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='robotKey'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async Task<IList<PublishedProcess>> GetAssociatedProcessesAsync(this IRobotsService operations, string robotKey, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) protects the blocking GetAssociatedProcesses wrapper from
                // a context deadlock. The robot key is passed through as given.
                using (var _result = await operations.GetAssociatedProcessesWithHttpMessagesAsync(robotKey, null, cancellationToken).ConfigureAwait(false))
                {
                    // Only the deserialized list is handed back. The HTTP response is released
                    // when the using block exits.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Gets robot details. Obsolete. Kept for backward compatibility.
            /// </summary>
            /// <remarks>
            /// This operation is deprecated. Kept for backward compatibility. Please
            /// use the new AssignedProcesses operation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='licenseKey'>
            /// </param>
            /// <param name='machineName'>
            /// </param>
            [Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static IList<RobotDetailsDto> GetRobotMappings(this IRobotsService operations, string licenseKey, string machineName)
            {
                // This blocks until the call completes. Failures surface unwrapped.
                return operations.GetRobotMappingsAsync(licenseKey, machineName).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets robot details. Obsolete. Kept for backward compatibility.
            /// </summary>
            /// <remarks>
            /// This operation is deprecated. Kept for backward compatibility. Please
            /// use the new AssignedProcesses operation.
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='licenseKey'>
            /// </param>
            /// <param name='machineName'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            [Obsolete("This operation is deprecated. Please do not use it any longer.")]
            public static async Task<IList<RobotDetailsDto>> GetRobotMappingsAsync(this IRobotsService operations, string licenseKey, string machineName, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Both keys are passed through unchanged, and the null argument adds no custom
                // headers. ConfigureAwait(false) keeps the blocking wrapper from a context
                // deadlock.
                using (var _result = await operations.GetRobotMappingsWithHttpMessagesAsync(licenseKey, machineName, null, cancellationToken).ConfigureAwait(false))
                {
                    // The mapping list is read before the response is disposed, so it remains
                    // usable afterwards.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Start a robot service.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// The robot service payload.
            /// </param>
            public static RobotServiceResponse StartService(this IRobotsService operations, RobotServicePayload payload)
            {
                // This blocks until the server confirms the start. An exception from the request
                // reaches the caller as its original type.
                return operations.StartServiceAsync(payload).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Start a robot service.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// The robot service payload.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RobotServiceResponse> StartServiceAsync(this IRobotsService operations, RobotServicePayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) keeps the blocking StartService wrapper from a deadlock on
                // a captured context. No custom headers are sent.
                using (var _result = await operations.StartServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
                {
                    // The service response object is returned after the underlying HTTP messages
                    // are released.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Stops the robot service.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// The robot id.
            /// </param>
            public static void StopService(this IRobotsService operations, HeartbeatPayload payload)
            {
                // This blocks until the stop request completes. It takes a HeartbeatPayload, the
                // same type that Heartbeat uses.
                operations.StopServiceAsync(payload).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Stops the robot service.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// The robot id.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task StopServiceAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.StopServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Gets the tenants notioan service data.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static ConnectionData GetConnectionData(this IRobotsService operations, int tenantId, string domainName = default(string))
            {
                // domainName defaults to null. This blocks until the call completes and rethrows
                // the original exception.
                return operations.GetConnectionDataAsync(tenantId, domainName).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Gets the tenants notioan service data.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ConnectionData> GetConnectionDataAsync(this IRobotsService operations, int tenantId, string domainName = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The tenant id is always sent. When domainName is omitted it stays null, and it
                // is passed on as null. ConfigureAwait(false) keeps the blocking wrapper from
                // deadlocking.
                using (var _result = await operations.GetConnectionDataWithHttpMessagesAsync(tenantId, domainName, null, cancellationToken).ConfigureAwait(false))
                {
                    // The connection data is deserialized before disposal, so it is still valid
                    // after return.
                    return _result.Body;
                }
            }

            /// <summary>
            /// Start a robot session with Orchestrator.
            /// </summary>
            /// <remarks>
            /// Returns the processes to be executed by the robot will be returned
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier body object.
            /// </param>
            public static RobotDetailsDto BeginSession(this IRobotsService operations, RobotIdentifier identifier)
            {
                // This blocks until the session is opened on the server. Failures surface
                // unwrapped.
                return operations.BeginSessionAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Start a robot session with Orchestrator.
            /// </summary>
            /// <remarks>
            /// Returns the processes to be executed by the robot will be returned
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier body object.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RobotDetailsDto> BeginSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) lets the blocking BeginSession wrapper run safely on a
                // single-threaded context. No custom headers are sent.
                using (var _result = await operations.BeginSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
                {
                    // The robot details are returned after the HTTP response is released.
                    return _result.Body;
                }
            }

            /// <summary>
            /// End a robot session with Orchestrator.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier body object.
            /// </param>
            public static void EndSession(this IRobotsService operations, RobotIdentifier identifier)
            {
                // This blocks until the session-end request completes. No value is returned, so
                // success is signalled only by the absence of an exception.
                operations.EndSessionAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// End a robot session with Orchestrator.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier body object.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task EndSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Acquires a license for the robot.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier object.
            /// </param>
            public static void AcquireLicense(this IRobotsService operations, RobotIdentifier identifier)
            {
                // This blocks until the license request completes. A refused or failed request can
                // only surface as an exception, because nothing is returned.
                operations.AcquireLicenseAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Acquires a license for the robot.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier object.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task AcquireLicenseAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.AcquireLicenseWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// Releases the robot license.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier object.
            /// </param>
            public static void ReleaseLicense(this IRobotsService operations, RobotIdentifier identifier)
            {
                // This blocks until the release request completes. As with AcquireLicense, only an
                // exception signals failure.
                operations.ReleaseLicenseAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Releases the robot license.
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// Identifier object.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task ReleaseLicenseAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.ReleaseLicenseWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
