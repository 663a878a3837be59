/*
 * Lists three widening fix scopes, implicitly numbered 0, 1 and 2.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal enum FixAllScope
    {
        Document,
        Project,
        Solution
    }
}
