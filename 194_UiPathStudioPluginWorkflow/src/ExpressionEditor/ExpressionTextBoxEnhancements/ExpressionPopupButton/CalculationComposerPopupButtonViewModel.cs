/*
 * Composer popup button for calculations. Whatever expression text is chosen is wrapped in the
 * composer's expression placeholder, and the expression type is ignored.
 */
using System;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class CalculationComposerPopupButtonViewModel : BaseComposerPopupButtonViewModel
    {
        public CalculationComposerPopupButtonViewModel(IExpressionMenuProvider menuOptionsFactory, IExpressionPopupButtonOptions optionsProvider, IExpressionEditorWrapper editor)
            : base(menuOptionsFactory, optionsProvider, editor)
        {
        }

        /// <summary>
        /// Returns the same wrapped text for every actionType value, including the default
        /// Expression.
        /// </summary>
        protected override string ExpressionActionInternal(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression)
        {
            return ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(expressionText);
        }
    }
}
