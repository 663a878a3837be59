using System;
using System.Collections.Generic;

namespace FluentValidation.Results;

/// <summary>
/// Represents a validation failure.
/// </summary>
[Serializable]
public class ValidationFailure
{
    /// <summary>
    /// Parameterless constructor leaves every property null so object initializers can fill them.
    /// </summary>
    public ValidationFailure()
    {
    }

    /// <summary>
    /// Creates a new ValidationFailure
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="errorMessage">The error message</param>
    public ValidationFailure(string propertyName, string errorMessage) : this(propertyName, errorMessage, null)
    {
    }

    /// <summary>
    /// Creates a new ValidationFailure.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="errorMessage">The error message</param>
    /// <param name="attemptedValue">The property value that caused the failure.</param>
    public ValidationFailure(string propertyName, string errorMessage, object attemptedValue)
    {
        // Neither ErrorCode nor Severity is set by this constructor.
        PropertyName = propertyName;
        ErrorMessage = errorMessage;
        AttemptedValue = attemptedValue;
    }

    /// <summary>
    /// Gets or sets the property name that this failure is associated with.
    /// </summary>
    public string? PropertyName { get; set; }

    /// <summary>
    /// Gets or sets the error message
    /// </summary>
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// Gets or sets the property value that caused the failure.
    /// </summary>
    public object? AttemptedValue { get; set; }

    /// <summary>
    /// Gets or sets custom state associated with the failure.
    /// </summary>
    public object? CustomState { get; set; }

    /// <summary>
    /// Gets or sets the severity of the failure.
    /// </summary>
    public Severity Severity { get; set; }

    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    public string? ErrorCode { get; set; }

    /// <summary>
    /// Gets or sets named placeholders and placeholder values.
    /// </summary>
    public Dictionary<string, object>? FormattedMessagePlaceholderValues { get; set; }

    /// <summary>
    /// Overridden. Returns the error message.
    /// </summary>
    public override string ToString() => ErrorMessage!;
}
