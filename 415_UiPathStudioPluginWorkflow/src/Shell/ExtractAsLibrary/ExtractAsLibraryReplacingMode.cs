/*
 * Two modes the publish handler uses to pick which replacement strategy runs.
 */
namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    public enum ExtractAsLibraryReplacingMode
    {
        ReplaceInvokedWorkflows = 0,
        ReplaceInvokeActivities = 1,
    }
}
