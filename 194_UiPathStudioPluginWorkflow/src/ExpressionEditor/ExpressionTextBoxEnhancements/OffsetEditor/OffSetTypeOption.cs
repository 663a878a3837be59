/*
 * Units an offset editor can apply: hours, days, months or years.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor
{
    internal enum OffSetTypeOption
    {
        Hours,
        Days,
        Months,
        Years
    }
}
