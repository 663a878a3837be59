/*
 * Holds a mutable hit counter for one breakpoint during execution.
 */
namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models
{
    public class BreakpointExecutionState
    {
        public int HitCounter { get; set; }
    }
}
