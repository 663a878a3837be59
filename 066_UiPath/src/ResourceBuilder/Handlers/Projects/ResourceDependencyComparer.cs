/*
 * Lets hash-based collections and Distinct merge dependencies that differ only in letter case.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Handlers.Projects;

/// <summary>
/// Comparer for ResourceDependency to enable efficient deduplication
/// Compares by Name and Kind (case-insensitive)
/// </summary>
internal class ResourceDependencyComparer : IEqualityComparer<ResourceDependency>
{
    public bool Equals(ResourceDependency? x, ResourceDependency? y)
    {
        // Any null argument, even two nulls, counts as unequal, so a null entry never merges with
        // another.
        if (x == null || y == null)
            return false;

        return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase)
            && string.Equals(x.Kind, y.Kind, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(ResourceDependency obj)
    {
        // Hashes use the same ordinal case-insensitive rule as Equals, so "Queue" and "queue" get
        // equal hashes, as hash-based lookups require.
        return HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name),
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Kind)
        );
    }
}
