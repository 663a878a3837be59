/*
 * Tells whether inserted text is plain or a snippet, numbered 1 and 2.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal enum InsertTextFormat
    {
        PlainText = 1,
        Snippet = 2
    }
}
