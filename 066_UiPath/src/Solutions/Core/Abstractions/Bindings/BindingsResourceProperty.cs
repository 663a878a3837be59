using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions.Bindings;

/// <summary>
/// A binding property may have a dynamic value defined dynamically at runtime using an expression (e.g. input arguments constants)
/// </summary>
public class BindingsResourceProperty
{
    /// <summary>
    /// Defaults to an empty string when built with the parameterless constructor, but the
    /// two-argument constructor may set null.
    /// </summary>
    public string? DefaultValue { get; set; } = string.Empty;

    public BindingsResourceProperty()
    {
    }

    public BindingsResourceProperty(string? defaultValue, bool isExpression)
    {
        DefaultValue = defaultValue;
        IsExpression = isExpression;
    }

    public bool IsExpression { get; set; }
}
