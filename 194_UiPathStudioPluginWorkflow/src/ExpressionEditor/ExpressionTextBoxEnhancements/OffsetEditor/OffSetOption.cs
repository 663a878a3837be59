/*
 * Holds a date offset, made of a unit and an amount that default to one day, and renders it as a
 * DateTime method call such as AddDays(1).
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor
{
    internal class OffSetOption
    {
        private const string NumericMethodRawFormat = "{0}({1})";

        public OffSetTypeOption OffsetOptionType { get; set; } = OffSetTypeOption.Days;

        public int Amount { get; set; } = 1;

        public string BuildMethodString()
        {
            switch (OffsetOptionType)
            {
                // Hours with Amount 3 gives AddHours(3); any enum value not listed here throws
                // ArgumentException.
                case OffSetTypeOption.Days: return string.Format(NumericMethodRawFormat, "AddDays", Amount);
                case OffSetTypeOption.Hours: return string.Format(NumericMethodRawFormat, "AddHours", Amount);
                case OffSetTypeOption.Months: return string.Format(NumericMethodRawFormat, "AddMonths", Amount);
                case OffSetTypeOption.Years: return string.Format(NumericMethodRawFormat, "AddYears", Amount);
                default: throw new ArgumentException("OffsetOptionType");
            }
        }
    }
}
