/*
 * Contract for toggling a breakpoint at a document offset, optionally with its indicator, and for
 * removing the breakpoints on a view line.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces
{
    internal interface IBreakpointDebuggingService
    {
        void ToggleBreakpoint(IEditorDocument document, TextSnapshotOffset offset, bool isEnabled, bool addIndicator = true);

        bool RemoveBreakpoints(IEditorDocument document, ITextViewLine line);
    }
}
