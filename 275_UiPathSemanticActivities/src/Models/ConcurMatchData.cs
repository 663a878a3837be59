/*
 * One row of class names mapped to an element type and date/time kind.
 */
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal record ConcurMatchData
    {
        public string[] Classes { get; init; }
        public UIElementType ElementType { get; init; }
        public DateTimeType DateTimeType { get; init; }
    }
}
