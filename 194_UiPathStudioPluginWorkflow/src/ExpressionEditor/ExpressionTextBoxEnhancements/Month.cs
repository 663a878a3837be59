/*
 * Lists calendar months numbered 1 to 12, the same numbering as DateTime.Month, so a value casts
 * directly to and from a month number; for example, (Month)3 is March. Each member carries a
 * localized description found by its resource key in the strings class, such as Month_March.
 */
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public enum Month
    {
        /// <summary>
        /// Numbering starts at 1, so default(Month), which is 0, matches no member.
        /// </summary>
        [LocalizedDescription(nameof(strings.Month_January), typeof(strings))]
        January = 1,
        [LocalizedDescription(nameof(strings.Month_February), typeof(strings))]
        February = 2,
        [LocalizedDescription(nameof(strings.Month_March), typeof(strings))]
        March = 3,
        [LocalizedDescription(nameof(strings.Month_April), typeof(strings))]
        April = 4,
        [LocalizedDescription(nameof(strings.Month_May), typeof(strings))]
        May = 5,
        [LocalizedDescription(nameof(strings.Month_June), typeof(strings))]
        June = 6,
        [LocalizedDescription(nameof(strings.Month_July), typeof(strings))]
        July = 7,
        [LocalizedDescription(nameof(strings.Month_August), typeof(strings))]
        August = 8,
        [LocalizedDescription(nameof(strings.Month_September), typeof(strings))]
        September = 9,
        [LocalizedDescription(nameof(strings.Month_October), typeof(strings))]
        October = 10,
        [LocalizedDescription(nameof(strings.Month_November), typeof(strings))]
        November = 11,
        [LocalizedDescription(nameof(strings.Month_December), typeof(strings))]
        December = 12,
    }
}
