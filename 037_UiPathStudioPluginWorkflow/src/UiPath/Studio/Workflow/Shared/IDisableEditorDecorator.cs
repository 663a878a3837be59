namespace UiPath.Studio.Workflow.Shared
{
    /// <summary>
    /// Marks an item of a widget's dialog (a dictionary pair, an argument row) whose value editors are
    /// shown bare, without the expression editor's decorations.
    /// </summary>
    public interface IDisableEditorDecorator
    {
    }
}
