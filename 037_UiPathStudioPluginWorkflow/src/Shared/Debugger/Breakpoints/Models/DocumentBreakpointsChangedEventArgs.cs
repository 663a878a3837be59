/*
 * Serializable event arguments that carry a workflow identifier and that workflow's breakpoint
 * array, exposed as a public field.
 */
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.Debugger.Breakpoints.Models
{
    [Serializable]
    public sealed class DocumentBreakpointsChangedEventArgs : EventArgs
    {
        public string WorkflowId { get; set; }
        public Breakpoint[] Breakpoints;
        public DocumentBreakpointsChangedEventArgs() { }
    }
}
