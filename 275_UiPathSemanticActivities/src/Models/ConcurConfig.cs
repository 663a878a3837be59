/*
 * Supplies a default table that matches element CSS class names to a UI element type and a
 * date/time kind.
 */
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal record ConcurConfig
    {
        /// <summary>
        /// Select field, select text and dropdown classes count as input fields and keep the
        /// default DateTimeType; date picker and time picker inputs both count as text fields
        /// marked DateTimeType.Date.
        /// </summary>
        public ConcurMatchData[] MatchData { get; init; } = new ConcurMatchData[]
        {
            new ConcurMatchData
            {
                ElementType = UIElementType.InputField,
                Classes = new[]
                {
                    "sapcnqr-select-field__input",
                    "sapcnqr-select__text-content",
                    "sapcnqr-dropdown"
                }
            },
            new ConcurMatchData
            {
                ElementType = UIElementType.TextField,
                Classes = new[]
                {
                    "sapcnqr-date-picker__input", // Date
                    "sapcnqr-time-picker__input", // Time
                },
                DateTimeType = DateTimeType.Date
            },
        };
    }
}
