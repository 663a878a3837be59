/*
 * Edits decimal values, which the expression text carries with a D suffix; the suffix is stripped
 * for display and put back on save.
 */
using System.Linq;

using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal class DecimalEditorViewModel : NumericEditorViewModel<decimal>
    {
        private readonly char[] _delimiters = { 'D', 'd' };

        public DecimalEditorViewModel(IExpressionEditorWrapper editor, NumberValidatorService<decimal> validatorService, IExpressionService expressionService)
            : base(editor, validatorService, expressionService)
        {
            // TrimEnd removes every trailing D or d, so 12.5D is shown as 12.5.
            RawTextValue = GetValue(expressionService)?.TrimEnd(_delimiters) ?? string.Empty;
        }

        protected override string GetValueToSave()
        {
            var result = base.GetValueToSave();

            if (!string.IsNullOrEmpty(result))
            {
                // 12.5 is saved as 12.5D, while empty text stays empty so that the property is
                // cleared.
                return $"{result}{_delimiters.First()}";
            }

            return string.Empty;
        }
    }
}
