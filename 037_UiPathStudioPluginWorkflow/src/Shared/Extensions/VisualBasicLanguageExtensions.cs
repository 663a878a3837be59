using Microsoft.CodeAnalysis.VisualBasic;

namespace UiPath.Studio.Plugin.Workflow.Shared.Extensions
{
    /// <summary>
    /// Visual Basic's rules: an identifier of the language that is none of its keywords (which would
    /// need brackets in an expression).
    /// </summary>
    public class VisualBasicLanguageExtensions : ILanguageExtensions
    {
        public bool IsValidIdentifier(string name)
        {
            return !string.IsNullOrWhiteSpace(name)
                && SyntaxFacts.IsValidIdentifier(name)
                && SyntaxFacts.GetKeywordKind(name) == SyntaxKind.None;
        }
    }
}
