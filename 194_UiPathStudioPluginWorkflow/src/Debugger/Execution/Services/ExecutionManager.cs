/*
 * Declares two debugger contracts: an evaluator that takes a pause condition, with an optional
 * source record, and decides asynchronously for each TrackRecord whether to pause, and a proxy
 * that reports whether debugging is active and available.
 */
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services
{
    internal interface IExecutionBreakEvaluator
    {
        IWorkflowContext BreakContext { get; set; }

        void Clear();

        void SetPauseCondition(PauseConditionType condition, ITrackRecord sourceRecord = null);

        Task<bool> ShouldPauseOnRecord(TrackRecord record);
    }

    public interface IExecutionManagerProxy
    {
        bool IsDebugging { get; }

        bool IsAvailable { get; }
    }
}
