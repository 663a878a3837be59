/*
 * Collects package binding metadata grouped by activity type in a concurrent dictionary of bags.
 * AddPackageBindingMetadata appends items, and EnumerateMetadata yields each group as a list copy.
 */
using System.Collections.Concurrent;
using UiPath.Studio.Activities.Api.PackageBindings;
using UiPath.Studio.Plugin.Workflow.Shared.Api;

namespace UiPath.Activities.Api.Workflow.PackageBindings;

/// <summary>
/// Implementation of the <see cref="IPackageBindingsApiService"/> Workflow API.
/// </summary>
public class PackageBindingsApiService : IPackageBindingsApiService, IPackageBindingsService
{
    private readonly ConcurrentDictionary<string, ConcurrentBag<PackageBindingMetadata>> _packageBindingsMetadataCache = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="PackageBindingsApiService"/> class.
    /// </summary>
    public PackageBindingsApiService()
    {
    }

    /// <inheritdoc />
    public IEnumerable<(string, IList<PackageBindingMetadata>)> EnumerateMetadata()
    {
        // ToList copies the bag, so callers cannot change the stored entries. The order within a
        // group is not the order in which items were added.
        foreach (var metadataContainer in _packageBindingsMetadataCache)
            if (metadataContainer.Value != null)
                yield return (metadataContainer.Key, metadataContainer.Value.ToList());
    }

    /// <inheritdoc />
    public void AddPackageBindingMetadata(PackageBindingMetadata packageBindingMetadata)
    {
        // A null item is rejected before its ActivityType is read.
        ArgumentNullException.ThrowIfNull(packageBindingMetadata, nameof(packageBindingMetadata));

        string activityType = packageBindingMetadata.ActivityType;

        // The first item for an activity type creates that type's empty bag, and later items for
        // the same type append to it.
        if (!_packageBindingsMetadataCache.ContainsKey(activityType))
        {
            _packageBindingsMetadataCache[activityType] = new ConcurrentBag<PackageBindingMetadata>();
        }

        _packageBindingsMetadataCache[activityType].Add(packageBindingMetadata);
    }
}
