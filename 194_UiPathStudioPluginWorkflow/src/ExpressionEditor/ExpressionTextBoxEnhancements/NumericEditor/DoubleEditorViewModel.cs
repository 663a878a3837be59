/*
 * Edits double values and saves them re-formatted with the invariant culture rather than as the
 * user typed them.
 */
using System.Globalization;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal class DoubleEditorViewModel : NumericEditorViewModel<double>
    {
        public DoubleEditorViewModel(IExpressionEditorWrapper editor, NumberValidatorService<double> validatorService, IExpressionService expressionService)
            : base(editor, validatorService, expressionService)
        {
            RawTextValue = GetValue(expressionService) ?? string.Empty;
        }

        protected override string GetValueToSave()
        {
            // The text is parsed with the validator's format settings and written back in
            // invariant form, so with a comma-decimal format a typed 1,5 is saved as 1.5.
            return GetValueAsDouble()?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
        }

        protected double? GetValueAsDouble()
        {
            var value = base.GetValueToSave();
            // Returns null for empty text; otherwise returns Value, which throws if the text does
            // not parse.
            return !string.IsNullOrEmpty(value)
                ? Value
                : default(double?);
        }
    }
}
