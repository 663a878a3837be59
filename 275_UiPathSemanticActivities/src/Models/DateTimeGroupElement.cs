/*
 * Pairs a raw UI element with the date/time component it fills; GetFormat reads the element's
 * format and gives null when date/time or format info is missing.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal class DateTimeGroupElement
    {
        public DateTimeGroupElement(IRawUiNodeElement element, DateTimeComponentType component)
        {
            Element = element;
            Component = component;
        }
        public IRawUiNodeElement Element { get; }
        public DateTimeComponentType Component { get; }

        public string GetFormat() => Element.DateTimeInfo?.FormatInfo?.Format;
    }
}
