using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using UiPath.UIAutomationCore;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// One extracted field: its key, value, area, page and date format, and the raw data it came
    /// from.
    /// </summary>
    internal interface ISchemaElement : ICloneableByKey<ISchemaElement>
    {
        string Value { get; }

        /// <summary>
        /// Raw key
        /// </summary>
        string RawKey { get; set; }

        /// <summary>
        /// Raw value
        /// </summary>
        string RawValue { get; }

        /// <summary>
        /// Value transformation
        /// </summary>
        string Transformation { get; }

        /// <summary>
        /// Bounds of value
        /// </summary>
        Rectangle Bounds { get; }

        /// <summary>
        /// Bounds of key
        /// </summary>
        Rectangle KeyBounds { get; set; }

        /// <summary>
        /// Page index (PDF)
        /// </summary>
        int PageIndex { get; set; }

        /// <summary>
        /// Label with raw information
        /// </summary>
        IRawElement RawLabel { get; }

        /// <summary>
        /// Schema element with raw information
        /// </summary>
        IRawElement RawElement { get; }

        /// <summary>
        /// Current element datetime format
        /// </summary>
        string DateFormat { get; set; }

        /// <summary>
        /// Possible formats (if any)
        /// </summary>
        string[] PossibleDateFormats { get; set; }

        /// <summary>
        /// Execution priority
        /// </summary>
        int ExecutionPriority { get; }

        /// <summary>The element's position among the schema's elements, as the lists show them.</summary>
        int Index { get; set; }

        /// <summary>Why a query gave no element (the element then holds only the query); null otherwise.</summary>
        string ErrorMessage { get; }

        bool HasError { get; }

        /// <summary>
        /// A copy in which only the arguments actually given replace the original values; Optional
        /// tells an argument left out from one set to null.
        /// </summary>
        ISchemaElement Clone(string key = null, Optional<string> value = default, Optional<string> transformation = default, Optional<string> dateFormat = default);
    }
}
