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
        Completed,
        /// <summary>The run ended with an error.</summary>
        Faulted,
        /// <summary>No run has been asked for.</summary>
        None,

        /// <summary>Nothing runs (the plug-ins' name for <see cref="Stopped"/>).</summary>
        Idle = Stopped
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

        /// <summary>The run stops only to start again (a restart), so the state passes through idle.</summary>
        public bool IsRestarting { get; set; }
    }

    /// <summary>An error that a run reported: its message and details.</summary>
    /// <summary>Where a run's error comes from: the robot that runs it, or the project's own workflows.</summary>
    public enum ExecutionErrorType
    {
        RobotError,
        ProjectError,
        /// <summary>The run could not start: what it runs did not load or validate.</summary>
        Validation,
        /// <summary>The run failed while it ran.</summary>
        Runtime
    }

    public class ErrorArgs : EventArgs
    {
        public ErrorArgs()
        {
        }

        public ErrorArgs(string errorMessage, string errorDetails)
        {
            ErrorMessage = errorMessage;
            ErrorDetails = errorDetails;
        }

        /// <summary>An error of the run, with the activity and the workflow file it came from.</summary>
        public ErrorArgs(string errorMessage, string errorDetails, string exceptionType, string activityId, string activityDisplayName, string workflowFile, ExecutionErrorType errorType)
        {
            ErrorMessage = errorMessage;
            ErrorDetails = errorDetails;
            ExceptionType = exceptionType;
            ActivityId = activityId;
            ActivityDisplayName = activityDisplayName;
            WorkflowFile = workflowFile;
            ErrorType = errorType;
        }

        public string ErrorMessage { get; set; }

        public string ErrorDetails { get; set; }

        /// <summary>The name of the exception's type.</summary>
        public string ExceptionType { get; set; }

        public string ActivityId { get; set; }

        public string ActivityDisplayName { get; set; }

        public string WorkflowFile { get; set; }

        public ExecutionErrorType ErrorType { get; set; }
    }

    /// <summary>How a project is run: in the user's session, or in a child session (picture in picture).</summary>
    public class ExecutionParameters
    {
        public bool RunInChildSession { get; set; }

        /// <summary>The run is the first of a batch run one after another.</summary>
        public bool FirstExecutionInBatch { get; set; }

        /// <summary>The run is the last of a batch run one after another.</summary>
        public bool LastExecutionInBatch { get; set; }

        /// <summary>The command's task ends only when the run has ended.</summary>
        public bool WaitForCompletion { get; set; }

        /// <summary>The values of the workflow's input arguments, by name; null for none.</summary>
        public System.Collections.Generic.IDictionary<string, object> InputArguments { get; set; }

        /// <summary>Whether the file is validated before it runs.</summary>
        public bool ShouldValidateFile { get; set; } = true;
    }

    /// <summary>
    /// Runs and debugs the open project's workflows.
    /// </summary>
    public interface IExecutionManagerService
    {
        ExecutionState State { get; }

        event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;

        /// <summary>Raised when a run reports an error.</summary>
        event EventHandler<ErrorArgs> ErrorReceived;

        /// <summary>Raised when the user asks the run to stop.</summary>
        event EventHandler StopRequested;

        /// <summary>False while an execution keeps the project's files in use.</summary>
        bool IsAvailable { get; }

        /// <summary>Runs the command on the target (a project or a document) with its parameters.</summary>
        System.Threading.Tasks.Task ProcessExecutionCommand(ExecutionCommand command, object target = null, object parameters = null);

        /// <summary>Whether the command can run in the current state.</summary>
        bool CanExecuteCommand(ExecutionCommand command);

        /// <summary>Whether the command can run on the target (a project item or a document) in the current state.</summary>
        bool CanExecuteCommand(ExecutionCommand command, object target);
    }

    public static class ExecutionStateExtensions
    {
        /// <summary>
        /// True from the start of an execution until it has stopped, pauses included.
        /// </summary>
        public static bool IsInRunningState(this ExecutionState state) => state != ExecutionState.Stopped;
    }
}
