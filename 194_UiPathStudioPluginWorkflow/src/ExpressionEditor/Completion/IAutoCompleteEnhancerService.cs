using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Completion
{
    /// <summary>
    /// Adds its own items to a completion session of the expression editor, before the session
    /// opens.
    /// </summary>
    public interface IAutoCompleteEnhancerService
    {
        void ApplyTo(ICompletionSession session, ICustomCompletionProvider provider);
    }
}
