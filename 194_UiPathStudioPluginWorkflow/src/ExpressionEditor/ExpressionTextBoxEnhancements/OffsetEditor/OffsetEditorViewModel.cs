/*
 * View model for the offset dialog. It reads the property's current expression into an
 * OffSetOption when that expression is recognized as an offset, and on confirm writes the option
 * back as a DateTime.Now expression.
 */
using System;
using System.Activities.Presentation.Model;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor
{
    internal class OffsetEditorViewModel : BaseExpressionToolWindowViewModel
    {
        private readonly ModelProperty _editableProperty;
        public OffSetOption Option { get; set; }

        public OffsetEditorViewModel(IExpressionEditorWrapper editor, IExpressionService expressionService)
        {
            _editableProperty = editor.GetUnderlyingProperty();
            Option = GetFromEditorProperty(editor, expressionService);
            this.EditorTitle = LocalizationResources.strings.TimeSpanEditor_Title;
        }

        public override bool OnConfirmed()
        {
            // The default option saves DateTime.Now.AddDays(1), and confirming always succeeds.
            _editableProperty.SetValueFromString($"DateTime.Now.{Option.BuildMethodString()}");
            return true;
        }

        OffSetOption GetFromEditorProperty(IExpressionEditorWrapper editor, IExpressionService expressionService)
        {
            if (editor.TryGetValue(out string value))
            {
                // The value is tokenized against TimeSpan; if it cannot be read, tokenized or
                // parsed as an offset, a new one-day option is used instead.
                var expression = expressionService.GetTokenizedExpression(value, null, typeof(TimeSpan).AssemblyQualifiedName);
                if (expression != null
                    && ExpressionUtils.TryParseOffset(expression, out var option))
                {
                    return option;
                }
            }

            return new OffSetOption();
        }
    }
}
