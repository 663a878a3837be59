using System;

namespace UiPath.Studio.Contracts
{
    public enum ExecutionState
    {
        Stopped,
        Starting,
        Running,
        Paused,
        Stopping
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
    }

    public static class ExecutionStateExtensions
    {
        /// <summary>
        /// True from the start of an execution until it has stopped, pauses included.
        /// </summary>
        public static bool IsInRunningState(this ExecutionState state) => state != ExecutionState.Stopped;
    }
}
