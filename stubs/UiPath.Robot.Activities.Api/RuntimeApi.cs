// Stand-in for the robot's activities API: the contracts of the workflow and executor runtimes that
// the robot registers as workflow extensions. The robot implements them; nothing here does.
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
    }

    public interface IRobotSettings
    {
        Guid RobotId { get; }
    }

    public interface IOrchestratorSettings
    {
        /// <summary>The server address that the robot is connected to.</summary>
        string ConfigurationUrl { get; }

        /// <summary>The headers that the robot sends with each request to the server.</summary>
        IReadOnlyDictionary<string, string> GetHeaders();
    }

    /// <summary>The executor that runs the workflow; it also reports its features (UiPath.Api.IHasFeature).</summary>
    public interface IExecutorRuntime
    {
        IRunningJobAccessProvider AccessProvider { get; }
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
