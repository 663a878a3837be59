/*
 * Lets the numeric editor control reach the bound view model's validator without knowing the value
 * type.
 */
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal abstract class NumericEditorViewModelBaseClass : BaseExpressionToolWindowViewModel
    {
        public abstract INumberValidatorService ValidatorService { get; }
    }
}
