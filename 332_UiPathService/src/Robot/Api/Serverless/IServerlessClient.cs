using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Robot.Api.Models.Serverless;

namespace UiPath.Robot.Api.Serverless
{
    /// <summary>
    /// What the robot service serves to a serverless client over the robot's pipe: the client
    /// registers for job ends, starts a job by connecting the robot with the job's settings, and kills
    /// a job.
    /// </summary>
    public interface IServerlessClient
    {
        Task<bool> Register(Message message);

        Task<bool> StartJob(ServerlessStartJobCommand startJobCommand, CancellationToken ct = default);

        Task<bool> KillJob(Guid jobId, CancellationToken ct = default);
    }

    /// <summary>
    /// The serverless client's callback: told of each job that ended.
    /// </summary>
    public interface IServerlessClientCallback
    {
        Task JobEnded(Guid jobId);
    }

    public static class ServerlessClient
    {
        /// <summary>
        /// The name of the pipe that the robot service serves IServerlessClient on.
        /// </summary>
        public const string EndpointName = "RobotServerless";
    }
}

namespace UiPath.Robot.Api.Models.Serverless
{
    /// <summary>
    /// A serverless job to start: the server connection that runs it and the telemetry trace it
    /// belongs to.
    /// </summary>
    public class ServerlessStartJobCommand
    {
        public Guid JobId { get; set; }

        public string MachineKey { get; set; }

        public string OrchestratorUrl { get; set; }

        public string ClientSecret { get; set; }

        public string PreIssuedMachineAccessToken { get; set; }

        public string ApiVersionsOverride { get; set; }

        public string UnattendedUserToken { get; set; }

        public bool DisableSignalR { get; set; }

        /// <summary>
        /// Server addresses to reach under another address: each key is replaced by its value.
        /// </summary>
        public Dictionary<string, string> RewriteUrls { get; set; }

        /// <summary>
        /// The W3C trace and span ids of the caller's operation; null for none.
        /// </summary>
        public string TelemetryTraceId { get; set; }

        public string TelemetrySpanId { get; set; }
    }
}
