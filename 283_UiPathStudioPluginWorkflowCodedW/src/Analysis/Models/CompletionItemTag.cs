/*
 * Defines the tags a completion item can carry. The only member is 1, so the default value of 0
 * names no tag.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// See: https://github.com/microsoft/language-server-protocol/blob/gh-pages/_specifications/language-server-protocol-3.17/protocol-basic-json-structures-1.md
    /// </summary>
    internal enum CompletionItemTag
    {
        Deprecated = 1
    }
}
