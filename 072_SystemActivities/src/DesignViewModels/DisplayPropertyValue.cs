/*
 * Record extending PropertyValue with how a designer shows a property: category, label,
 * placeholders, visibility, required flags, widget and ordering; the generated record equality
 * covers these too.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
public record DisplayPropertyValue(string Name, object? Value) : PropertyValue(Name, Value)
{
	public string? Category { get; set; }
	public string? DisplayName { get; set; }
	public string? Placeholder { get; set; }
	/// <summary>
	/// EditPlaceholder and IsReadOnly are init-only and fixed once created, while the rest may
	/// change later.
	/// </summary>
	public string? EditPlaceholder { get; init; }
	public bool IsVisible { get; set; }
	public bool IsReadOnly { get; init; }
	public bool IsRequired { get; set; }
	public string? Tooltip { get; set; }
	public bool IsPrincipal { get; set; }
	public DefaultWidget? Widget { get; set; }
	public bool HasRequiredArgument { get; set; }
	public bool IsRequiredHandledByActivity { get; set; }
	public int? OrderIndex { get; set; }
	public int? ColumnOrder { get; set; }
}
