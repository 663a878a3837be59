namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using Models;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using HeartbeatPayload = UiPath.Web.Client20_10.Models.HeartbeatPayload;

    /// <summary>
    /// Each call has a blocking form that waits on its Async counterpart, and the Async form
    /// disposes the HTTP response and returns only the deserialized body. The exception is
    /// GetPersistentJob, whose response stays open.
    /// </summary>
    public static class RobotsServiceExtensions
    {
            /// <summary>
            /// Called by the Windows service or the user tray to check and set the robot state
            /// (jobs, errors, etc.)
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// </param>
            public static HeartbeatResponse Heartbeat(this IRobotsService operations, HeartbeatPayload payload)
            {
                // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it
                // in an AggregateException, so callers of the blocking form can catch the same
                // exception types as callers of the Async form.
                return operations.HeartbeatAsync(payload).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Called by the Windows service or the user tray to check and set the robot state
            /// (jobs, errors, etc.)
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<HeartbeatResponse> HeartbeatAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context, so the blocking wrapper above can wait on this task from a UI or tray
                // thread without deadlocking on that context.
                using (var _result = await operations.HeartbeatWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized body is returned while the response is still undisposed.
                    // Disposing the response afterwards releases the HTTP messages, but the
                    // returned object stays usable.
                    return _result.Body;
                }
            }
        /// <param name='operations'>
        /// The operations group for this extension method.
        /// </param>
        /// <param name='payload'>
        /// </param>
        public static HeartbeatResponse HeartbeatV2(this IRobotsService operations, HeartbeatPayload payload)
            {
                // Same blocking pattern as Heartbeat, but it goes through the V2 operation with
                // the same payload and response types.
                return operations.HeartbeatV2Async(payload).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='payload'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
        public static async Task<HeartbeatResponse> HeartbeatV2Async(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is disposed once the body has been read, as in HeartbeatAsync.
                using (var _result = await operations.HeartbeatV2WithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='heartbeats'>
            /// Heartbeats List
            /// </param>
            public static void SubmitJobState(this IRobotsService operations, IList<HeartbeatDto> heartbeats)
            {
                // The server returns nothing useful here, so the response is only awaited for its
                // status and then disposed.
                operations.SubmitJobStateAsync(heartbeats).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='heartbeats'>
            /// Heartbeats List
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
            /// <param name='suspendJobDto'>
            /// </param>
            /// <param name='file'>
            /// The file to upload.
            /// </param>
            public static void SuspendPersistentJob(this IRobotsService operations, string suspendJobDto, Stream file)
            {
                // Blocks until the upload finishes. The stream is passed through unchanged, and
                // the caller keeps ownership of it.
                operations.SuspendPersistentJobAsync(suspendJobDto, file).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='suspendJobDto'>
            /// </param>
            /// <param name='file'>
            /// The file to upload.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task SuspendPersistentJobAsync(this IRobotsService operations, string suspendJobDto, Stream file, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SuspendPersistentJobWithHttpMessagesAsync(suspendJobDto, file, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='persistenceId'>
            /// </param>
            public static Stream GetPersistentJob(this IRobotsService operations, System.Guid persistenceId, int resumeVersion)
            {
                // Blocks until the call completes. The returned stream stays open and must be
                // disposed by the caller, as in the asynchronous form.
                return operations.GetPersistentJobAsync(persistenceId, resumeVersion).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='persistenceId'>
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task<Stream> GetPersistentJobAsync(this IRobotsService operations, System.Guid persistenceId, int resumeVersion, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Unlike the other calls, the response is not wrapped in a using block, because
                // disposing it would also close the body stream returned below.
                var _result = await operations.GetPersistentJobWithHttpMessagesAsync(persistenceId, resumeVersion, null, cancellationToken).ConfigureAwait(false);
                // Only the request message is released here; the response has to stay open while
                // the caller reads the body.
                _result.Request.Dispose();
                // The caller owns this stream and must dispose it, since nothing else in this
                // class ever closes it or its response.
                return _result.Body;
            }

            /// <summary>
            /// Returns the processes this robot should have installed at all times
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// identifier.
            /// </param>
            public static IList<PublishedProcess> GetProcesses(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Blocks the calling thread until the process list has been read.
                return operations.GetProcessesAsync(identifier).GetAwaiter().GetResult();
            }

            /// <summary>
            /// Returns the processes this robot should have installed at all times
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// identifier.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<PublishedProcess>> GetProcessesAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is disposed after the body is read, so the list returned is the
                // only thing that outlives the call.
                using (var _result = await operations.GetProcessesWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }

        /// <summary>
        /// Blocking form of StartServiceAsync. It rethrows the same exceptions that the Async form
        /// raises.
        /// </summary>
        public static RobotServiceResponse StartService(this IRobotsService operations, RobotServicePayload payload)
        {
            return operations.StartServiceAsync(payload).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The response is disposed once the body has been read, as in the other calls that return
        /// a value.
        /// </summary>
        public static async Task<RobotServiceResponse> StartServiceAsync(this IRobotsService operations, RobotServicePayload payload, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var _result = await operations.StartServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// StopService takes a HeartbeatPayload, not the RobotServicePayload used by StartService.
        /// </summary>
        public static void StopService(this IRobotsService operations, HeartbeatPayload payload)
        {
            operations.StopServiceAsync(payload).GetAwaiter().GetResult();
        }

        /// <summary>
        /// No body is returned, so the response is disposed as soon as the call completes.
        /// </summary>
        public static async Task StopServiceAsync(this IRobotsService operations, HeartbeatPayload payload, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.StopServiceWithHttpMessagesAsync(payload, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// identifier.
            /// </param>
        public static RobotDetailsDto BeginSession(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Blocks until the session data has been returned.
                return operations.BeginSessionAsync(identifier).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// identifier.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
        public static async Task<RobotDetailsDto> BeginSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Returns the robot details from the response body and then releases the HTTP
                // messages.
                using (var _result = await operations.BeginSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
                {
                    return _result.Body;
                }
            }
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// identifier.
            /// </param>
            public static void EndSession(this IRobotsService operations, RobotIdentifier identifier)
            {
                // Blocks until the server acknowledges the end of the session. Any result is
                // discarded.
                operations.EndSessionAsync(identifier).GetAwaiter().GetResult();
            }

            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='identifier'>
            /// identifier.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async System.Threading.Tasks.Task EndSessionAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndSessionWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

        /// <summary>
        /// Returns connection data for a tenant
        /// </summary>
        public static ConnectionData GetConnectionData(this IRobotsService operations, int tenantId, string domainName = null)
        {
            // domainName is optional and is passed through as null when it is omitted.
            return operations.GetConnectionDataAsync(tenantId, domainName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns connection data for a tenant
        /// </summary>
        public static async Task<ConnectionData> GetConnectionDataAsync(this IRobotsService operations, int tenantId, string domainName = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // tenantId and domainName are forwarded without any checks made in this class.
            using (var _result = await operations.GetConnectionDataWithHttpMessagesAsync(tenantId, domainName, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }

        /// <summary>
        /// Blocks until the upload completes. The stream is not closed here, so the caller remains
        /// responsible for disposing it.
        /// </summary>
        public static void UploadScreenshot(this IRobotsService operations, Stream file, string robotKey, string jobKey)
        {
            operations.UploadScreenshotAsync(file, robotKey, jobKey).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The response carries no body, so it is disposed immediately after the call returns.
        /// </summary>
        public static async Task UploadScreenshotAsync(this IRobotsService operations, Stream file, string robotKey, string jobKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            (await operations.UploadScreenshotWithHttpMessagesAsync(file, robotKey, jobKey, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Blocks the calling thread until the authentication reply has been received.
        /// </summary>
        public static AjaxResponse Authenticate(this IRobotsService operations, RobotIdentifier identifier)
        {
            return operations.AuthenticateAsync(identifier).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The AjaxResponse body is returned after its HTTP response has been disposed.
        /// </summary>
        public static async Task<AjaxResponse> AuthenticateAsync(this IRobotsService operations, RobotIdentifier identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var _result = await operations.AuthenticateWithHttpMessagesAsync(identifier, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }
    }
}
