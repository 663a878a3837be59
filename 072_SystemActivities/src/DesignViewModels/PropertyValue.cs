using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// Represents the value of an input property in a design property view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public record PropertyValue(string Name, object? Value);
}
