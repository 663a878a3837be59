using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    /// <summary>
    /// The breakpoints of the open project, by workflow file: read when the project loads, kept in
    /// step with its files, and looked up by the debugger when an activity runs.
    /// </summary>
    public interface IProjectBreakpointsService
    {
        void Load(IProject project);

        /// <summary>Sets or clears a breakpoint on the activity selected in the active workflow.</summary>
        void ToggleBreakpoint();

        /// <summary>Takes the breakpoints of the open workflows into the project's breakpoints before a run.</summary>
        void UpdateBreakpointsFromDocuments();

        /// <summary>The breakpoint of the activity in the workflow; null when it has none.</summary>
        Breakpoint GetBreakpoint(IWorkflowContext context);

        /// <summary>Drops the breakpoints of the file, or of every file under the folder, at the path.</summary>
        void RemoveBreakpoints(string path);

        /// <summary>Keeps the breakpoints of a renamed or moved file under its new path.</summary>
        void MoveBreakpoints(string oldPath, string newPath);
    }
}
