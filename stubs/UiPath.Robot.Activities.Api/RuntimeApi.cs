// Stand-in for the robot's activities API: the contracts of the workflow and executor runtimes that
// the robot registers as workflow extensions (with the project's settings and the studio's run
// options). The robot implements them; nothing here does.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Robot.Activities.Api
{
    /// <summary>The running workflow's view of the robot: its settings and its server connection.</summary>
    public interface IWorkflowRuntime
    {
        IRobotSettings RobotSettings { get; }

        IOrchestratorSettings OrchestratorSettings { get; }

        /// <summary>The studio's run options when the studio started the run; null otherwise.</summary>
        IStudioSettings StudioSettings { get; }

        /// <summary>Writes a message to the robot's log for the workflow instance.</summary>
        void Log(LogMessage message, Guid workflowInstanceId);
    }

    /// <summary>One entry of the robot's log.</summary>
    public class LogMessage
    {
        public System.Diagnostics.TraceEventType EventType { get; set; }
        /// <summary>Whether the workflow's author wrote it (a log activity) rather than an activity itself.</summary>
        public bool IsUserLog { get; set; }
        public string Message { get; set; }
    }

    public interface IStudioSettings
    {
        /// <summary>Whether the elements that the steps act on are highlighted.</summary>
        bool HighlightElements { get; }

        /// <summary>Whether the run is a debugging session.</summary>
        bool DebugMode { get; }
    }

    public interface IRobotSettings
    {
        Guid RobotId { get; }

        /// <summary>The fields that the robot adds to each log entry it writes.</summary>
        IDictionary<string, object> LogFields { get; }
    }

    public interface IOrchestratorSettings
    {
        /// <summary>The server address that the robot is connected to.</summary>
        string ConfigurationUrl { get; }

        /// <summary>The headers that the robot sends with each request to the server.</summary>
        IReadOnlyDictionary<string, string> GetHeaders();
    }

    /// <summary>The executor that runs the workflow; it also reports its features (UiPath.Api.IHasFeature).</summary>
    public interface IExecutorRuntime : UiPath.Api.IHasFeature
    {
        IRunningJobAccessProvider AccessProvider { get; }

        /// <summary>The running project's settings.</summary>
        IExecutorSettings Settings { get; }
    }

    /// <summary>The running project's setting values by key.</summary>
    public interface IExecutorSettings
    {
        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>Hands out access tokens for a resource on behalf of the running job.</summary>
    public interface IRunningJobAccessProvider
    {
        Task<string> GetAccessToken(string resourceType, bool forceRefresh);

        Task<string> GetAccessToken(string resourceType, bool forceRefresh, CancellationToken cancellationToken);
    }
}

namespace UiPath.Api
{
    public interface IHasFeature
    {
        bool HasFeature(string feature);
    }
}

namespace UiPath.Robot.Activities.Api
{
    /// <summary>Where the running job shows its windows.</summary>
    public enum PictureInPictureMode { Main, PictureInPictureSession, PictureInPictureDesktop }

    /// <summary>What the executor tells about the job that it runs.</summary>
    public interface IRunningJobInformation
    {
        string ProcessName { get; }
        string ProcessVersion { get; }
        string WorkflowFilePath { get; }
        string RobotName { get; }
        PictureInPictureMode PictureInPictureMode { get; }
    }

    /// <summary>The executor's running job (the executor runtime implements it beside IExecutorRuntime).</summary>
    public interface IRunningJobInformationProvider
    {
        IRunningJobInformation RunningJobInformation { get; }
    }
}
