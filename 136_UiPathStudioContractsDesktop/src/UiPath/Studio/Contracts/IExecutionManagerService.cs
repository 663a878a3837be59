using System;

namespace UiPath.Studio.Contracts
{
    public enum ExecutionState
    {
        Stopped,
        Starting,
        Running,
        Paused,
        Stopping,
        Started,
        Completed
    }

    /// <summary>What the execution manager is asked to do.</summary>
    public enum ExecutionCommand
    {
        None,
        Start,
        Debug,
        Stop
    }

    public class ExecutionStateChangedEventArgs : EventArgs
    {
        public ExecutionStateChangedEventArgs(ExecutionState state)
        {
            State = state;
        }

        public ExecutionState State { get; }
    }

    /// <summary>
    /// Runs and debugs the open project's workflows.
    /// </summary>
    public interface IExecutionManagerService
    {
        ExecutionState State { get; }

        event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;

        /// <summary>False while an execution keeps the project's files in use.</summary>
        bool IsAvailable { get; }

        /// <summary>Runs the command on the target (a project or a document) with its parameters.</summary>
        System.Threading.Tasks.Task ProcessExecutionCommand(ExecutionCommand command, object target = null, object parameters = null);
    }

    public static class ExecutionStateExtensions
    {
        /// <summary>
        /// True from the start of an execution until it has stopped, pauses included.
        /// </summary>
        public static bool IsInRunningState(this ExecutionState state) => state != ExecutionState.Stopped;
    }
}
