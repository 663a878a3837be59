namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    /// <summary>
    /// What the breakpoint editor factory is given to build the expression editor of a
    /// breakpoint's condition (IBreakpointEditorFactory.CreateBreakpointExpressionEditor).
    /// </summary>
    public class CreateBreakpointExpressionEditorArgs
    {
    }
}
