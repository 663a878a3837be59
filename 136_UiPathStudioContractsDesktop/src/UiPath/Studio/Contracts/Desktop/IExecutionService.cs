using System;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Api.Models.FlowControl;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Runs and debugs a workflow: start, stepping, breaking, and what to do after an error.
    /// </summary>
    public interface IExecutionService : IDisposable
    {
        event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;

        event EventHandler<ErrorArgs> ErrorReceived;

        Task<ValidationOperationResult> Validate(IDocument document);

        Task<ValidationOperationResult> Validate();

        void ShowBreakpoints();

        void ToggleBreakpoint();

        void Break();

        Task GoToExecutionPointAsync();

        Task RestartFromTop();

        /// <summary>Goes on after a run stopped at an error: continue, abort or retry the activity.</summary>
        Task Continue(ContinueAction action = ContinueAction.Continue);

        Task StartExecution(ExecutionConfig config);

        Task StepInto();

        Task StepOut();

        Task StepOver();

        Task Stop();
    }

    /// <summary>What a run that stopped at an error does next.</summary>
    public enum ContinueAction
    {
        Continue,
        Abort,
        Retry
    }

    /// <summary>What started a run.</summary>
    public enum TriggerType
    {
        RunProject,
        RedirectToTemporaryFile
    }

    /// <summary>How one run is started: the document it starts from, and its place in a batch of runs.</summary>
    public class ExecutionConfig
    {
        public IDocument StartDocument { get; set; }

        /// <summary>A generated file that is run in place of the start document (null: the document itself).</summary>
        public string RedirectedStartDocumentPath { get; set; }

        /// <summary>What the debug run does before it starts (set values, jump into a child).</summary>
        public IFlowControlAction[] FlowControlActions { get; set; }

        public TriggerType Trigger { get; set; }

        /// <summary>The name the run is shown under.</summary>
        public string TriggerName { get; set; }

        /// <summary>True for a single run or the first of a batch.</summary>
        public bool FirstExecutionInBatch { get; set; } = true;

        /// <summary>True for a single run or the last of a batch.</summary>
        public bool LastExecutionInBatch { get; set; } = true;
    }
}
