/*
 * A marker attribute with no members that applies only to properties.
 */
namespace UiPath.Solutions.Core.Abstractions;

[AttributeUsage(AttributeTargets.Property)]
public class SwaggerIgnoreAttribute : Attribute
{
}
