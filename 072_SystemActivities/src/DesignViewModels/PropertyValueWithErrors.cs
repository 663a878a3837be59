using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// A property value that carries the validation results raised for it; Errors is null when the
    /// value has no errors, and the record keeps value equality with its base.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public record PropertyValueWithErrors : PropertyValue
    {
        /// <summary>
        /// Creates a new instance of <see cref="PropertyValueWithErrors"/>
        /// </summary>
        /// <param name="name">Property name</param>
        /// <param name="value">The value of current instance</param>
        /// <param name="errors">The errors (if any) associated with the current property value</param>
        public PropertyValueWithErrors(string name, object? value, IReadOnlyList<ValidationResult>? errors) : base(name, value) => Errors = errors;

        /// <summary>
        /// The validation errors as a read-only list
        /// </summary>
        public IReadOnlyList<ValidationResult>? Errors { get; init; }
    }
}
