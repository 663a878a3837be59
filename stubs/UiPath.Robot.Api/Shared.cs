// Stand-in for the robot's API helpers and contracts: only what the agent calls.
using System.Diagnostics;

namespace UiPath.Robot.Api.Shared
{
    public static class EnvironmentUtils
    {
        public static int CurrentProcessId { get; } = Process.GetCurrentProcess().Id;
    }

    public static class PipeUtils
    {
        /// <summary>The pipe's name as both ends build it from the same text.</summary>
        public static string GetPipeName(string name) => name;
    }

    /// <summary>The robot's executor service, reached over its pipe.</summary>
    public interface IJobExecutor
    {
    }

    /// <summary>An executor whose job ends with a result of this kind.</summary>
    public interface IJobExecutor<TResult> : IJobExecutor
    {
    }

    /// <summary>Writes a job's log and result to the robot.</summary>
    public interface IRobotLogger<TResult>
    {
    }
}
