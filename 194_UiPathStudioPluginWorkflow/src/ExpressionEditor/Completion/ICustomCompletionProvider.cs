namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Completion
{
    /// <summary>
    /// A completion provider of the expression editor, with the editor whose completions it gives.
    /// </summary>
    public interface ICustomCompletionProvider
    {
        IExpressionEditorWrapper Context { get; }
    }
}
