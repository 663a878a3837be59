/*
 * Names how a completion request was triggered, numbered from 1 to follow the language server
 * protocol's values.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// (modified from https://github.com/microsoft/language-server-protocol/blob/gh-pages/_specifications/language-server-protocol-3.17/protocol-basic-json-structures-1.md#completionItem)
    /// </summary>
    /// <remarks>
    /// See: https://code.visualstudio.com/api/language-extensions/programmatic-language-features#textdocument-completion
    /// </remarks>
    internal enum CompletionTriggerKind
    {
        Invoked = 1,
        /// <summary>
        /// This is implicitly 2 and the next member is 3, since each one follows the explicit 1
        /// above.
        /// </summary>
        TriggerCharacter,
        TriggerForIncompleteCompletions
    }
}
