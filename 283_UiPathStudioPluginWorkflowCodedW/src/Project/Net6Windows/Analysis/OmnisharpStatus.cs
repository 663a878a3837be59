/*
 * Lists server lifecycle states, where NotStarted is 0 and so is what an unset field reads as.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis
{
    internal enum OmnisharpStatus
    {
        NotStarted,
        Failed,
        Started
    }
}
