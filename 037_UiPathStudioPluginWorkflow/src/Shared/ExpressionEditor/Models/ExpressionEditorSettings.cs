namespace UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models
{
    /// <summary>
    /// The expression editor's stored options, kept in the workflow plug-in settings.
    /// </summary>
    public class ExpressionEditorSettings
    {
    }
}
