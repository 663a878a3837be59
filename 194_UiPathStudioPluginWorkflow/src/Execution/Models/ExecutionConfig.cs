using UiPath.Executor.Debugger.Api.Models.FlowControl;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Execution
{
    /// <summary>
    /// How a run starts: the document it starts from (or the temporary file it is redirected to),
    /// the flow-control actions handed to the executor, and the trigger that the run is named and
    /// reported by.
    /// </summary>
    public class ExecutionConfig
    {
        public IDocument StartDocument { get; set; }

        /// <summary>The generated workflow that runs instead of the start document; null runs the document itself.</summary>
        public string RedirectedStartDocumentPath { get; set; }

        public IFlowControlAction[] FlowControlActions { get; set; }

        public TriggerType Trigger { get; set; }

        public string TriggerName { get; set; }

        /// <summary>The run is the first of a batch of runs (a lone run is first and last).</summary>
        public bool FirstExecutionInBatch { get; set; } = true;

        /// <summary>The run is the last of a batch of runs.</summary>
        public bool LastExecutionInBatch { get; set; } = true;
    }

    /// <summary>What started a run.</summary>
    public enum TriggerType
    {
        RunProject,
        RedirectToTemporaryFile
    }
}
