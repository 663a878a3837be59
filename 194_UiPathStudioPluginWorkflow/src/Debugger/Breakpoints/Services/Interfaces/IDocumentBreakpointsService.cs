using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Breakpoints.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services.Interfaces
{
    /// <summary>
    /// The breakpoints of one open workflow, as its designer shows them: set from the project's
    /// breakpoints, read back from the designer, and changed at the designer's selection.
    /// </summary>
    public interface IDocumentBreakpointsService
    {
        /// <summary>Raised when a breakpoint of the workflow is added, removed or changed in the designer.</summary>
        event EventHandler<DocumentBreakpointsChangedEventArgs> BreakpointsChanged;

        void SetBreakpoints(IReadOnlyCollection<Breakpoint> breakpoints);

        /// <summary>The workflow's breakpoints as the designer holds them now.</summary>
        IEnumerable<Breakpoint> UpdateBreakpoints();

        void ToggleBreakpointAtSelectedLocation();

        void SetBreakpointStateAtSelectedLocation(bool state);

        /// <summary>Null when the selected activity has no breakpoint.</summary>
        Task<bool?> GetBreakpointStateAtSelectedLocation();

        /// <summary>Opens the breakpoint's settings; the edited breakpoint, or null when the edit was cancelled.</summary>
        Task<Breakpoint> EditBreakpoint(Breakpoint breakpoint);
    }
}
