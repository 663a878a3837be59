/*
 * Lists three update states with explicit values, so Unchanged is 0 and is the default.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal enum UpdateType
    {
        Unchanged = 0,
        Deleted = 1,
        Modified = 2
    }
}
