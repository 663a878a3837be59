/*
 * Tells a number validator whether negative numbers and decimals are accepted.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal class NumberFormatOptions
    {
        public bool AllowNegative { get; set; }

        public bool AllowDecimals { get; set; }
    }
}
