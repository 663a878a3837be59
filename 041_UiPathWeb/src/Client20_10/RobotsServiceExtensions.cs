using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.Web.Client20_10;
using UiPath.Web.Client20_10.Models;

namespace UiPath.Web.Client20_10
{
    /// <summary>
    /// Extension methods for RobotsService.
    /// </summary>
    public static class RobotsServiceExtensions
    {
            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Authenticates the Robot and returns a token
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static AjaxResponse Authenticate(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier))
            {
                // GetAwaiter().GetResult() blocks the calling thread until the call finishes. A
                // failure is rethrown as the original exception, such as HttpOperationException,
                // rather than wrapped in an AggregateException. Calling this on a thread with a
                // single-threaded synchronization context relies on the ConfigureAwait(false)
                // inside the awaitable form.
                return operations.AuthenticateAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Authenticates the Robot and returns a token
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<AjaxResponse> AuthenticateAsync(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier), CancellationToken cancellationToken = default(CancellationToken))
            {
                // ConfigureAwait(false) resumes on a pool thread instead of the captured
                // synchronization context. The blocking wrappers depend on this: if a wrapper
                // waits on a UI or ASP.NET context thread, resuming on that same context would
                // deadlock. Passing null sends no custom headers.
                using (var _result = await operations.AuthenticateWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // Body has already been deserialized by the time it is returned. Disposing the
                    // response when the using block exits does not affect the returned object, and
                    // it releases the request and response messages.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Begins session with Orchestrator
            /// Attempts to authenticate the robot using the specified credentials, reactivates a
            /// previous robot session, and inserts a new session row in the database
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static RobotDetailsDto BeginSession(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier))
            {
                // Blocks until the session is opened. Exceptions surface unwrapped, the same as in
                // the other blocking wrappers.
                return operations.BeginSessionAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Begins session with Orchestrator
            /// Attempts to authenticate the robot using the specified credentials, reactivates a
            /// previous robot session, and inserts a new session row in the database
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RobotDetailsDto> BeginSessionAsync(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Same pattern as AuthenticateAsync: the context is not captured, and the response
                // is disposed only after Body has been taken.
                using (var _result = await operations.BeginSessionWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The details object stays valid after the response is disposed because it is
                    // fully deserialized.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Ends session with Orchestrator
            /// Attempts to authenticate the robot using the specified credentials, and to mark
            /// the last session (if any)
            /// as stopped in database
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void EndSession(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier))
            {
                // There is no result to return. The call is made only for its effect, and any
                // failure is rethrown unwrapped.
                operations.EndSessionAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Ends session with Orchestrator
            /// Attempts to authenticate the robot using the specified credentials, and to mark
            /// the last session (if any)
            /// as stopped in database
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task EndSessionAsync(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.EndSessionWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Extracts and/or generates the robot connection settings (url and token)
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static ConnectionData GetConnectionData(this IRobotsService operations, int? tenantId = default(int?), string domainName = default(string))
            {
                // Both arguments are optional. Null values are forwarded as they are to the
                // request builder, which decides whether they are sent.
                return operations.GetConnectionDataAsync(tenantId, domainName).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Extracts and/or generates the robot connection settings (url and token)
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ConnectionData> GetConnectionDataAsync(this IRobotsService operations, int? tenantId = default(int?), string domainName = default(string), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null tenantId and domainName are passed through unchanged, and no custom headers
                // are added.
                using (var _result = await operations.GetConnectionDataWithHttpMessagesAsync(tenantId, domainName, null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned after deserialization, so disposing the response does not
                    // invalidate it.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Returns the content of a specific persistent job as a .NET Framework type
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='resumeVersion'>
            /// The resume version number for a job as included in a long-running Robot Service response
            /// </param>
            public static Stream GetPersistentJob(this IRobotsService operations, Guid? persistenceId = default(Guid?), int? resumeVersion = default(int?))
            {
                // Blocks until the stream is available. The returned stream follows the same
                // ownership rule as the awaitable form, so the caller must dispose it.
                return operations.GetPersistentJobAsync(persistenceId, resumeVersion).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Returns the content of a specific persistent job as a .NET Framework type
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='resumeVersion'>
            /// The resume version number for a job as included in a long-running Robot Service response
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<Stream> GetPersistentJobAsync(this IRobotsService operations, Guid? persistenceId = default(Guid?), int? resumeVersion = default(int?), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response object is deliberately not wrapped in a using block here. Its Body
                // is a stream read from the HTTP response content, and disposing the response
                // would close that stream before the caller could read it. Passing null sends no
                // custom headers.
                var _result = await operations.GetPersistentJobWithHttpMessagesAsync(persistenceId, resumeVersion, null, cancellationToken).ConfigureAwait(false);
                // Only the request is released at this point, since it is no longer needed once
                // the reply has arrived. The response stays open so the returned stream stays
                // readable.
                _result.Request.Dispose();
                // The caller owns this stream and must dispose it. Disposing it is what releases
                // the underlying response content and connection; if it is never disposed, that
                // connection stays held.
                return _result.Body;
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Returns the available processes for a specific robot
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static IList<PublishedProcess> GetProcesses(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier))
            {
                // Blocks until the process list is returned. The list is a materialized IList, not
                // a lazy sequence.
                return operations.GetProcessesAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Returns the available processes for a specific robot
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<IList<PublishedProcess>> GetProcessesAsync(this IRobotsService operations, RobotIdentifier body = default(RobotIdentifier), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The list is built in full from the response before the response is disposed.
                using (var _result = await operations.GetProcessesWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The result may be whatever the deserializer produced for the reply body. No
                    // null-to-empty conversion is done here.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Determines untenanted connection settings
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static ConnectionData GetSharedConnectionData(this IRobotsService operations)
            {
                // Takes no input. Only the context-free awaitable form is called, so blocking here
                // follows the same rules as the other wrappers.
                return operations.GetSharedConnectionDataAsync().GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Determines untenanted connection settings
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<ConnectionData> GetSharedConnectionDataAsync(this IRobotsService operations, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Null custom headers. The context is not captured, so the blocking wrapper cannot
                // deadlock on it.
                using (var _result = await operations.GetSharedConnectionDataWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
                {
                    // Returned after deserialization. Disposing the response leaves it intact.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Long running job heartbeat
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static HeartbeatResponse Heartbeat(this IRobotsService operations, HeartbeatPayload body = default(HeartbeatPayload))
            {
                // Blocking wrapper. Failures from the server surface as the original exception
                // type.
                return operations.HeartbeatAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Long running job heartbeat
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<HeartbeatResponse> HeartbeatAsync(this IRobotsService operations, HeartbeatPayload body = default(HeartbeatPayload), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is released as soon as the heartbeat result has been read.
                using (var _result = await operations.HeartbeatWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized heartbeat result is independent of the disposed response.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Long running job heartbeat
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static HeartbeatResponse HeartbeatV2(this IRobotsService operations, HeartbeatPayload body = default(HeartbeatPayload))
            {
                // Same blocking behaviour as Heartbeat. Only the endpoint called differs.
                return operations.HeartbeatV2Async(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Long running job heartbeat
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<HeartbeatResponse> HeartbeatV2Async(this IRobotsService operations, HeartbeatPayload body = default(HeartbeatPayload), CancellationToken cancellationToken = default(CancellationToken))
            {
                // The response is disposed after Body is read. No custom headers are sent.
                using (var _result = await operations.HeartbeatV2WithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The result outlives the disposed response because it is already
                    // deserialized.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Start a long running job
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static RobotServiceResponse StartService(this IRobotsService operations, RobotServicePayload body = default(RobotServicePayload))
            {
                // Blocks until the job start is acknowledged by the response.
                return operations.StartServiceAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Start a long running job
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task<RobotServiceResponse> StartServiceAsync(this IRobotsService operations, RobotServicePayload body = default(RobotServicePayload), CancellationToken cancellationToken = default(CancellationToken))
            {
                // Context-free await with no custom headers. The response is disposed once Body is
                // taken.
                using (var _result = await operations.StartServiceWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false))
                {
                    // The deserialized start response remains usable after disposal.
                    return _result.Body;
                }
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Stops a long running job
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            public static void StopService(this IRobotsService operations, HeartbeatPayload body = default(HeartbeatPayload))
            {
                // Has no result. It waits only so that completion or failure is observed on the
                // calling thread.
                operations.StopServiceAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Stops a long running job
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task StopServiceAsync(this IRobotsService operations, HeartbeatPayload body = default(HeartbeatPayload), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.StopServiceWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Submits a batch of state updates for a group of jobs
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// A batch of state updates
            /// </param>
            public static void SubmitJobState(this IRobotsService operations, IList<HeartbeatDto> body = default(IList<HeartbeatDto>))
            {
                // A null or empty batch is forwarded as it is. No check is made here.
                operations.SubmitJobStateAsync(body).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// Submits a batch of state updates for a group of jobs
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='body'>
            /// A batch of state updates
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task SubmitJobStateAsync(this IRobotsService operations, IList<HeartbeatDto> body = default(IList<HeartbeatDto>), CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SubmitJobStateWithHttpMessagesAsync(body, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Suspends a job and persists its state in the database
            /// The job status is changed to Suspended and only resumed later on via JobsService.ResumePersistentJob
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='file'>
            /// The file to upload.
            /// </param>
            /// <param name='suspendJobDto'>
            /// A JOSN string with the following format: {"RobotKey":"clienttest","JobState":"Serialized job state","ResumeTrigger":"The trigger type to use for the resume - one of RobotConfiguration or RobotCommand","ResumeTime":"When ResumeTrigger is set to RobotConfiguration, define the resume time here","IdleStateEntryDate":"When ResumeTrigger is set to RobotConfiguration, define the time the job entered the WaitingJob state"}
            /// </param>
            public static void SuspendPersistentJob(this IRobotsService operations, Stream file, string suspendJobDto)
            {
                // The caller keeps ownership of the file stream. It stays open after this call
                // returns and must be disposed by the caller.
                operations.SuspendPersistentJobAsync(file, suspendJobDto).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <remarks>
            /// [DEPRECATED METHOD]
            /// Suspends a job and persists its state in the database
            /// The job status is changed to Suspended and only resumed later on via JobsService.ResumePersistentJob
            /// </remarks>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='file'>
            /// The file to upload.
            /// </param>
            /// <param name='suspendJobDto'>
            /// A JOSN string with the following format: {"RobotKey":"clienttest","JobState":"Serialized job state","ResumeTrigger":"The trigger type to use for the resume - one of RobotConfiguration or RobotCommand","ResumeTime":"When ResumeTrigger is set to RobotConfiguration, define the resume time here","IdleStateEntryDate":"When ResumeTrigger is set to RobotConfiguration, define the time the job entered the WaitingJob state"}
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task SuspendPersistentJobAsync(this IRobotsService operations, Stream file, string suspendJobDto, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.SuspendPersistentJobWithHttpMessagesAsync(file, suspendJobDto, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='file'>
            /// The file to upload.
            /// </param>
            public static void UploadScreenshot(this IRobotsService operations, Stream file, string robotKey, string jobKey)
            {
                // The caller keeps ownership of the file stream. It is not disposed here, and it
                // is read during the upload, so it must not be closed before this call returns.
                operations.UploadScreenshotAsync(file, robotKey, jobKey).GetAwaiter().GetResult();
            }

            /// <summary>
            /// {AuthorizeRole(UserGroup.RobotsService)}
            /// </summary>
            /// <param name='operations'>
            /// The operations group for this extension method.
            /// </param>
            /// <param name='file'>
            /// The file to upload.
            /// </param>
            /// <param name='cancellationToken'>
            /// The cancellation token.
            /// </param>
            public static async Task UploadScreenshotAsync(this IRobotsService operations, Stream file, string robotKey, string jobKey, CancellationToken cancellationToken = default(CancellationToken))
            {
                (await operations.UploadScreenshotWithHttpMessagesAsync(file, robotKey, jobKey, null, cancellationToken).ConfigureAwait(false)).Dispose();
            }
    }
}
