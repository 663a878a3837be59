namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public enum BundleArchivedState
{
}
