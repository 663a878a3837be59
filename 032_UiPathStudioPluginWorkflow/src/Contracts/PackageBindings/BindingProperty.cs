/*
 * Record describing one bound property: its names, default value, expression flag and display
 * text.
 */
namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings;

public record BindingProperty(string GeneratedName, string PropertyName, string MappedPropertyName, string DefaultValue, bool IsExpression, string DisplayName, string Description);
