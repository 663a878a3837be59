/*
 * Read-only contract exposing expression text and an icon brush URI for a view.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView
{
    public interface ISimpleExpressionTextViewModel
    {
        ExpressionText ExpressionText { get; }

        string IconBrushUri { get; }
    }
}
