using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    /// <summary>
    /// The project process's side of the designer's breakpoints: the shell sets, reads and edits
    /// the breakpoints of an open workflow through it.
    /// </summary>
    public interface IDesignerBreakpointsProjectEndpoint
    {
        Task<Void> ToggleBreakpoint(string workflowId);

        Task<Void> SetBreakpointState(string workflowId, bool state);

        /// <summary>Null when the designer's selection has no breakpoint.</summary>
        Task<bool?> GetBreakpointState(string workflowId);

        Task<Void> SetBreakpoints(string workflowId, IReadOnlyCollection<Breakpoint> breakpoints);

        Task<Breakpoint[]> UpdateBreakpoints(string workflowId);

        Task<Breakpoint> EditBreakpoint(string workflowId, Breakpoint breakpoint);
    }
}
