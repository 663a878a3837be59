/*
 * Turns a chosen expression into text-composer form, converting non-string values to text before
 * wrapping them in a placeholder.
 */
using System;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class TextComposerPopupButtonViewModel : BaseComposerPopupButtonViewModel
    {
        public TextComposerPopupButtonViewModel(IExpressionMenuProvider menuOptionsFactory, IExpressionPopupButtonOptions optionsProvider, IExpressionEditorWrapper editor) : base(menuOptionsFactory, optionsProvider, editor)
        {
        }

        /// <summary>
        /// Non-empty text whose type is not compatible with string gets ".ToString" appended, so
        /// "count" of type Int32 becomes "count.ToString" before wrapping. Empty text is wrapped
        /// unchanged, and actionType is not used.
        /// </summary>
        protected override string ExpressionActionInternal(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression)
        {
            if (!string.IsNullOrEmpty(expressionText) &&
                !typeof(string).IsCompatibleWithTargetType(expressionType))
            {
                expressionText = expressionText + ".ToString";
            }

            return ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(expressionText);
        }
    }
}
