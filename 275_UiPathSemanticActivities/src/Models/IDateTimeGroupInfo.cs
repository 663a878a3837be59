using System.Collections.Generic;
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Date and time components shown as separate fields that together make up a single value.
    /// </summary>
    internal interface IDateTimeGroupInfo
    {
        /// <summary>
        /// The fieldset label which groups all the datetime components minified
        /// </summary>
        IRawUiNodeElement Label { get; }

        /// <summary>
        /// The label of the DateTimeGroup detected using OCR
        /// </summary>
        string LabelText { get; }

        /// <summary>
        /// Get the collectionded elements which make a date time group
        /// </summary>
        IEnumerable<DateTimeGroupElement> GetElements();

        /// <summary>
        /// Get the datetime format of the group
        /// </summary>
        string GetFormat();

        /// <summary>
        /// Adds a new element to the datetime group
        /// </summary>
        void AddElement(IRawUiNodeElement element, DateTimeComponentType component, string format);

        /// <summary>
        /// Returns true if the group composes of day, month and year components
        /// </summary>
        bool IsDayMonthYear();
    }
}
