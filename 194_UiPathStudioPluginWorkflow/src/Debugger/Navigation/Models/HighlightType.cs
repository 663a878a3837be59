/*
 * Two enums: the kind of workflow item a navigation targets, from activity to import, and how that
 * target is highlighted or focused.
 */
namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models
{
    public enum WorfklowItemType
    {
        Undefined = 0,
        Activity = 1,
        Property = 2,
        Variable = 3,
        Argument = 4,
        WorkflowArgument = 5,
        Import = 6
    }

    public enum HighlightType
    {
        FullHighlight = 0,
        ErrorFullHighlight = 1,
        FocusOnly = 2,
        FocusAndResetZoom = 3
    }
}
