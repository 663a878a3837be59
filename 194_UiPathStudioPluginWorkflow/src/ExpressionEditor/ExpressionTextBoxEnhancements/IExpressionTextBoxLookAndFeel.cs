/*
 * Switches the expression text box's custom look on or off.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    internal interface IExpressionTextBoxLookAndFeel
    {
        void Enable();

        void Disable();
    }
}
