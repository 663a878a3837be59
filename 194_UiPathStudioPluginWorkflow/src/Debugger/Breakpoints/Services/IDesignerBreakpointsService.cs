/*
 * Contract for breakpoint operations keyed by a workflow id string: toggling, setting and reading
 * an on/off state, replacing or refreshing the breakpoint set, and editing one breakpoint. The
 * state read is a nullable bool.
 */
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    public interface IDesignerBreakpointsService
    {
        Task<Void> ToggleBreakpoint(string workflowId);
        Task<Void> SetBreakpointState(string workflowId, bool state);
        Task<bool?> GetBreakpointState(string workflowId);
        Task<Void> SetBreakpoints(string workflowId, IReadOnlyCollection<Breakpoint> breakpoints);
        Task<Breakpoint[]> UpdateBreakpoints(string workflowId);
        Task<Breakpoint> EditBreakpoint(string workflowId, Breakpoint breakpoint);
    }
}
