/*
 * Collects, in insertion order, the elements forming one labelled date or time group and derives a
 * combined format from them.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal class DateTimeGroupInfo : IDateTimeGroupInfo
    {
        public IRawUiNodeElement Label { get; set; }
        public string LabelText { get; set; }

        private readonly List<DateTimeGroupElement> _elements = new List<DateTimeGroupElement>();

        public IEnumerable<DateTimeGroupElement> GetElements() => _elements;

        /// <summary>
        /// The format argument is not stored; each element's format is read from the element itself
        /// later.
        /// </summary>
        public void AddElement(IRawUiNodeElement element, DateTimeComponentType component, string format)
        {
            _elements.Add(new DateTimeGroupElement(element, component));
        }

        /// <summary>
        /// True only for exactly three elements: one day, one month and one year.
        /// </summary>
        public bool IsDayMonthYear()
        {
            return _elements.Any(e => e.Component == DateTimeComponentType.Day)
                && _elements.Any(e => e.Component == DateTimeComponentType.Month)
                && _elements.Any(e => e.Component == DateTimeComponentType.Year)
                && _elements.Count == 3;
        }

        /// <summary>
        /// Joins the formats with spaces in insertion order, e.g. dd, MM, yyyy give "dd MM yyyy";
        /// any blank format makes the result null, and an empty group gives an empty string.
        /// </summary>
        public string GetFormat() 
        {
            string[] sortedFormats = _elements.Select(f => f.GetFormat()).ToArray(); 
            return sortedFormats.Any(string.IsNullOrWhiteSpace) ? null : string.Join(" ", sortedFormats);
        }
    }
}
