/*
 * Named sets of tool windows grouped by panel position, for the default layout and two
 * debug-layout left groups.
 */
namespace UiPath.Studio.Shared.ViewModels
{
    public enum DefaultBottomToolWindow
    {
        Output,
        ErrorsPanel,
        FindReferences,
        Breakpoints
    }

    public enum DefaultLeftToolWindow
    {
        Project,
        Activities,
        Snippets
    }

    public enum DebugLeftToolWindowGroup1
    {
        Project,
        Activities,
        Snippets
    }

    public enum DebugLeftToolWindowGroup2
    {
        Output,
        CallStack,
        Breakpoints
    }
}
