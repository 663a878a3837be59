using UiPath.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// Where a run is, as the execution trail and the coverage read it: its state and start
    /// configuration, the workflow and activity of the current record, and whether that record
    /// ends a fault.
    /// </summary>
    public interface IExecutionStateContext
    {
        ExecutionState State { get; }

        ExecutionConfig Config { get; }

        ITrackRecord CurrentRecord { get; }

        string WorkflowPath { get; }

        string WorkflowId { get; }

        string ActivityId { get; }

        bool IsFaultedCurrentRecordClosed { get; }

        bool HasExecutionTrail { get; }
    }
}
