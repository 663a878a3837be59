// Stand-in for the robot API's shared helpers: the pipe names of the robot's processes and the
// executor contract that the agent's robot logging is handed.
using System.Diagnostics;

namespace UiPath.Robot.Api.Shared
{
    public static class EnvironmentUtils
    {
        public static int CurrentProcessId { get; } = Process.GetCurrentProcess().Id;
    }

    public static class PipeUtils
    {
        /// <summary>A pipe's name, scoped to the user that runs the process.</summary>
        public static string GetPipeName(string name) => name + "_" + System.Environment.UserName;
    }

    /// <summary>The robot executor of a job, which the agent's job reports to.</summary>
    public interface IJobExecutor
    {
    }

    public interface IJobExecutor<TResult>
    {
    }
}
