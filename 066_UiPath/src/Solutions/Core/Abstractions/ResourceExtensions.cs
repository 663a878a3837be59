/*
 * Adds two helpers to IResource: one builds a ResourceIdentifier from the resource's kind, type
 * and API version, and one tests the resource against a fixed exclusion list.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class ResourceExtensions
{
    public static ResourceIdentifier ToResourceIdentifier(
        this IResource resource)
    {
        return new ResourceIdentifier(resource.Kind, resource.Type, resource.ApiVersion);
    }

    public static readonly IList<string> ExcludedKindsAndTypes = ["webapp"];

    /// <summary>
    /// Type and kind are trimmed and matched without case, so a Kind of " WebApp " is excluded. A
    /// null type or kind never matches.
    /// </summary>
    public static bool IsExcluded(this IResource resource)
    {
        var type = resource.Type?.Trim();
        var kind = resource.Kind?.Trim();

        return ExcludedKindsAndTypes.Contains(type, StringComparer.OrdinalIgnoreCase)
               || ExcludedKindsAndTypes.Contains(kind, StringComparer.OrdinalIgnoreCase);
    }
}
