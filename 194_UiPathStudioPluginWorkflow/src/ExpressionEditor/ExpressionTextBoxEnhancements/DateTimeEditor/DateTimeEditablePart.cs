/*
 * Selects which part of a date-time value the editor works on: both, date only or time only.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor
{
    internal enum DateTimeEditablePart
    {
        DateTime,
        Date,
        Time
    }
}
