/*
 * Tracks whether OmniSharp has started; NotStarted is the zero default.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Analysis;

internal enum OmnisharpStatus
{
    NotStarted = 0,
    Failed = 1,
    Started = 2,
}
