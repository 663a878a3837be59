namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    /// <summary>
    /// Shows the breakpoints panel.
    /// </summary>
    public interface IBreakpointsViewService
    {
        void ShowBreakpoints();
    }
}
