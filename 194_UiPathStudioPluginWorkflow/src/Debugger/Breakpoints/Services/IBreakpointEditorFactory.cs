/*
 * Declares a factory that builds an expression editor proxy for breakpoint expressions, with all
 * inputs passed in one args object.
 */
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    public interface IBreakpointEditorFactory
    {
        IExpressionEditorProxy CreateBreakpointExpressionEditor(CreateBreakpointExpressionEditorArgs args);
    }
}
