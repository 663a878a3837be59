/*
 * Lists kinds of file change, each with an explicit value from 0 to 3.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal enum FileChangeType
    {
        Change = 0,
        Create = 1,
        Delete = 2,
        DirectoryDelete = 3
    }
}
