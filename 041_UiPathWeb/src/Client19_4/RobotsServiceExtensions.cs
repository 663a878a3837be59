namespace UiPath.Web.Client19_4
{
    using Microsoft.Rest;
    using Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System;
    using System.IO;
    using HeartbeatPayload = UiPath.Web.Client20_10.Models.HeartbeatPayload;

    /// <summary>
    /// Extension methods for RobotsService.
    /// </summary>
    public static class RobotsServiceExtensions
    {
        /// <summary>
        /// Updates the last heartbeat time and the status (runtime or safe mode) of
        /// the robot
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='payload'>
        /// Heartbeat data
        /// </param>
        public static HeartbeatResponse Heartbeat(this IRobotsService operations, HeartbeatPayload payload)
        {
            // GetAwaiter().GetResult() blocks the calling thread until the request finishes. It
            // rethrows the original exception, such as an HttpOperationException, instead of
            // wrapping it in an AggregateException as Task.Result would. This wrapper never passes
            // a cancellation token, so it can only end by completing, failing or timing out in the
            // HTTP client.
            return operations.HeartbeatAsync(payload).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Updates the last heartbeat time and the status (runtime or safe mode) of
        /// the robot
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='payload'>
        /// Heartbeat data
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<HeartbeatResponse> HeartbeatAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) lets the rest of this method run on any thread pool thread
            // instead of the caller's synchronization context. The blocking wrapper above relies
            // on this: if a UI or classic ASP.NET thread blocks in GetResult while this
            // continuation waits to resume on that same thread, neither can move on. Passing null
            // sends the request with no extra headers.
            using (var _result = await operations.HeartbeatWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
            {
                // Body has already been deserialized by the time the response is returned, so it
                // stays usable after the using block disposes the HTTP request and response
                // messages.
                return _result.Body;
            }
        }

        /// <summary>
        /// Provides information about the changes in the Jobs' state from Orchestrator's
        /// perspective to the Robot.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static void SubmitJobState(this IRobotsService operations, IList<HeartbeatDto> heartbeats)
        {
            // There is no response body to return, so the async method disposes the HTTP response
            // as soon as the call completes, and a server error reaches this caller as an
            // exception.
            operations.SubmitJobStateAsync(heartbeats).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Provides information about the changes in the Jobs' state from Orchestrator's
        /// perspective to the Robot.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task SubmitJobStateAsync(this IRobotsService operations, IList<HeartbeatDto> heartbeats, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.SubmitJobStateWithHttpMessagesAsync(heartbeats, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Gets the processes for a robot
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static IList<PublishedProcess> GetProcesses(this IRobotsService operations, RobotIdentifier identifier)
        {
            // Blocks the calling thread until the process list arrives. A null identifier is
            // passed on to the service method without being checked here.
            return operations.GetProcessesAsync(identifier).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the processes for a robot
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<IList<PublishedProcess>> GetProcessesAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The list is read from Body before the response is disposed, so it does not depend on
            // the disposed HTTP content.
            using (var _result = await operations.GetProcessesWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned list may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// Starts a robot service
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static RobotServiceResponse StartService(this IRobotsService operations, RobotServicePayload payload)
        {
            // Blocks until the server answers. Any failure status reaches the caller as the
            // original exception, not wrapped in another one.
            return operations.StartServiceAsync(payload).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Starts a robot service
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<RobotServiceResponse> StartServiceAsync(this IRobotsService operations, RobotServicePayload payload, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The response wrapper is disposed after Body is taken, which releases the underlying
            // HTTP response.
            using (var _result = await operations.StartServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned value may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// Stops a robot service
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='payload'>
        /// Machine key, List of process keys
        /// </param>
        public static void StopService(this IRobotsService operations, HeartbeatPayload payload)
        {
            // StopService takes the same payload type as Heartbeat, so a caller can reuse a
            // HeartbeatPayload it already built.
            operations.StopServiceAsync(payload).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Stops a robot service
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='payload'>
        /// Machine key, List of process keys
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task StopServiceAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.StopServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Gets the robot for which the user is connected. If no license key has been
        /// provided, it sets the provided machine as disconnected. If a license key
        /// has been provided but no free robots could be found, it sets up the machine
        /// as disconnected. If a license key has been provided and a free robot is
        /// available, it sets the free robot instance on the current machine; if the
        /// provided machine is already associated with a robot instance, it sets the
        /// current robot ID as available.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static RobotDetailsDto BeginSession(this IRobotsService operations, RobotIdentifier identifier)
        {
            // The server may set up the machine as disconnected instead of failing, so a
            // successful return does not always mean a robot was assigned. Callers should inspect
            // the returned details.
            return operations.BeginSessionAsync(identifier).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the robot for which the user is connected. If no license key has been
        /// provided, it sets the provided machine as disconnected. If a license key
        /// has been provided but no free robots could be found, it sets up the machine
        /// as disconnected. If a license key has been provided and a free robot is
        /// available, it sets the free robot instance on the current machine; if the
        /// provided machine is already associated with a robot instance, it sets the
        /// current robot ID as available.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<RobotDetailsDto> BeginSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Dispose releases only the HTTP messages. The session itself stays open until
            // EndSession is called.
            using (var _result = await operations.BeginSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned value may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// Ends a robot session and releases the license
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static void EndSession(this IRobotsService operations, RobotIdentifier identifier)
        {
            // Ends the session on the server. If this throws, the license may still be held.
            operations.EndSessionAsync(identifier).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Ends a robot session and releases the license
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task EndSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.EndSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Returns ConnectionData for agent
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static ConnectionData GetConnectionData(this IRobotsService operations, int tenantId, string domainName = default(string))
        {
            // When domainName is left as null, it goes through unchanged and is not replaced with
            // an empty string. Whether it is then left out of the request depends on the generated
            // service method.
            return operations.GetConnectionDataAsync(tenantId, domainName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns ConnectionData for agent
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task<ConnectionData> GetConnectionDataAsync(this IRobotsService operations, int tenantId, string domainName = default(string), CancellationToken cancellationToken = default(CancellationToken))
        {
            // tenantId is a plain int and is not checked here, so zero or a negative value is sent
            // as it is.
            using (var _result = await operations.GetConnectionDataWithHttpMessagesAsync(tenantId, domainName, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned value may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// Receives and starts processing a screenshot file.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        public static void UploadScreenshot(this IRobotsService operations, Stream file, string robotKey, string jobKey)
        {
            // The stream is only read here and never disposed, so the caller still owns it and
            // must close it. A stream that was already read to the end, or that cannot seek back
            // to its start, may send an empty or partial file.
            operations.UploadScreenshotAsync(file, robotKey, jobKey).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Receives and starts processing a screenshot file.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async Task UploadScreenshotAsync(this IRobotsService operations, Stream file, string robotKey, string jobKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.UploadScreenshotWithHttpMessagesAsync(file, robotKey, jobKey, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static IList<RobotCommand> SubmitHeartbeat(this IRobotsService operations, IList<HeartbeatDto> hbts)
        {
            // This call is marked obsolete and is kept callable for older servers. Calling it
            // raises a compiler warning but does not change how it behaves at runtime.
            return operations.SubmitHeartbeatAsync(hbts).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static async Task<IList<RobotCommand>> SubmitHeartbeatAsync(this IRobotsService operations, IList<HeartbeatDto> hbts, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The returned list is the deserialized response body. It may be null if the server
            // sends no content, so callers should check it before iterating.
            using (var _result = await operations.SubmitHeartbeatWithHttpMessagesAsync(hbts, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned value may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static IList<PublishedProcess> GetAssociatedProcesses(this IRobotsService operations, string robotKey)
        {
            // Obsolete. Prefer GetProcesses, which takes a RobotIdentifier instead of a bare robot
            // key.
            return operations.GetAssociatedProcessesAsync(robotKey).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static async Task<IList<PublishedProcess>> GetAssociatedProcessesAsync(this IRobotsService operations, string robotKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Body is taken before disposal, as in the other list-returning calls.
            using (var _result = await operations.GetAssociatedProcessesWithHttpMessagesAsync(robotKey, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned value may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static IList<RobotDetailsDto> GetRobotMappings(this IRobotsService operations, string licenseKey, string machineName)
        {
            // Obsolete. Both strings are passed on without being checked here.
            return operations.GetRobotMappingsAsync(licenseKey, machineName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static async Task<IList<RobotDetailsDto>> GetRobotMappingsAsync(this IRobotsService operations, string licenseKey, string machineName, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The deserialized mapping list is returned after the response is disposed.
            using (var _result = await operations.GetRobotMappingsWithHttpMessagesAsync(licenseKey, machineName, null, cancellationToken).ConfigureAwait(false))
            {
                // The returned value may be null when the response has no content.
                return _result.Body;
            }
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static void AcquireLicense(this IRobotsService operations, RobotIdentifier identifier)
        {
            // Obsolete and blocking, and it has no result to return.
            operations.AcquireLicenseAsync(identifier).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static async Task AcquireLicenseAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.AcquireLicenseWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static void ReleaseLicense(this IRobotsService operations, RobotIdentifier identifier)
        {
            // Obsolete. It blocks until the server has handled the release.
            operations.ReleaseLicenseAsync(identifier).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This operation is deprecated. Please do not use it any longer.
        /// </summary>
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        [System.Obsolete("This operation is deprecated. Please do not use it any longer.")]
        public static async Task ReleaseLicenseAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.ReleaseLicenseWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }
    }
}
