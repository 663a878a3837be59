namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Services
{
    /// <summary>
    /// A workflow domain service that watches the designers' expression editors; the designer view
    /// service is registered as one.
    /// </summary>
    public interface IExpressionEditorObserver
    {
    }
}
