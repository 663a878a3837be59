/*
 * Extension methods that classify resource definitions, reset a resource's configuration to its
 * property defaults, and split resource sets using a metadata dictionary keyed by resource
 * identifier. Each of the three filter methods drops any resource with no metadata entry, so an
 * unmapped resource is neither visible nor hidden. Visibility needs designer visibility, a
 * non-tenant scope and a resource that is not excluded.
 * FilterHiddenUnsupportingDebugProvisioningKeys builds the key set that SupportsDebugProvisioning
 * checks a resource's dependencies against.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Extensions;

namespace UiPath.ResourceBuilder.Extensions;

public static class ResourceDefinitionExtensions
{
    /// <summary>
    /// Needs both the artefact flag and a kind matched ignoring case, so "Process" and "PROCESS"
    /// also qualify.
    /// </summary>
    public static bool IsProcessArtefact(this ResourceDefinition processResource)
        => processResource.IsArtefactResource &&
           processResource.Kind.Equals("process", StringComparison.OrdinalIgnoreCase);

    public static void BuildDefaultConfiguration(this ResourceDefinition resource, ResourcePropertyMetadata[] properties)
    {
        // ToDictionary throws if two metadata entries share the same Property value; each value
        // comes from that property's own default.
        var spec = properties.EmptyIfNull().ToDictionary(x => x.Property, x => x.GetDefaultValue());
        // The key lookup uses the default ordinal string comparer, so only an exact "name" key is
        // overwritten with the resource's own name, unlike the case-insensitive IsNameProperty.
        if (spec.ContainsKey(ResourcePropertyMetadataExtensions.NameProperty))
        {
            spec[ResourcePropertyMetadataExtensions.NameProperty] = resource.Name;
        }

        // Replaces the whole spec and clears all locks, so earlier settings and locks are lost.
        resource.Spec = spec;
        resource.Locks = [];
    }

    /// <summary>
    /// Returns resources that are metadata-mapped and visible in designer and should be shown in folder portal.
    /// </summary>
    public static IEnumerable<ResourceDefinition> FilterVisibleFolderResources(
        this IEnumerable<ResourceDefinition> resources,
        Dictionary<ResourceIdentifier, ResourceMetadataVersion> metadata)
    {
        // Evaluated lazily on enumeration; each match is returned as a new ResourceDefinition
        // built from the original by its constructor.
        return resources
            .Where(x => metadata.TryGetValue(x.ToResourceIdentifier(false), out var resourceMetadata) &&
                        x.IsVisible(resourceMetadata))
            .Select(x => new ResourceDefinition(x));
    }

    /// <summary>
    /// Returns keys of metadata-mapped hidden resources.
    /// </summary>
    public static HashSet<string> FilterHiddenResourceKeys(
        this IEnumerable<ResourceDefinition> resources,
        Dictionary<ResourceIdentifier, ResourceMetadataVersion> metadata)
    {
        var result = new HashSet<string>();

        // Resources are hidden only when they have metadata and fail IsVisible; keys that repeat
        // collapse into one set entry.
        foreach (var key in resources
                     .Where(x => metadata.TryGetValue(x.ToResourceIdentifier(false), out var resourceMetadata) && !x.IsVisible(resourceMetadata))
                     .Select(x => x.Key))
        {
            result.Add(key);
        }

        return result;
    }

    /// <summary>
    /// Returns keys of hidden resources that do not support debug provisioning.
    /// </summary>
    public static HashSet<string> FilterHiddenUnsupportingDebugProvisioningKeys(
        this IEnumerable<ResourceDefinition> resources,
        Dictionary<ResourceIdentifier, ResourceMetadataVersion> metadata)
    {
        return resources
            .Where(x => metadata.TryGetValue(x.ToResourceIdentifier(false), out var resourceMetadata) &&
                        !resourceMetadata.SupportsDebugProvisioning && !x.IsVisible(resourceMetadata))
            .Select(x => x.Key)
            .ToHashSet();
    }

    public static bool SupportsDebugProvisioning(
        this ResourceDefinition solutionResource,
        SolutionDefinition solution,
        ResourceMetadataVersion? resourceMetadata,
        HashSet<string> hiddenUnsupportingDebugProvisioningKeys)
    {
        // Null metadata or a false flag both yield false before any dependency is examined.
        if (resourceMetadata is not { SupportsDebugProvisioning: true })
        {
            return false;
        }

        // Dependencies are looked up by name and kind; a dependency the solution cannot resolve
        // (null) never blocks provisioning.
        var dependencies = solutionResource.Dependencies.Select(x => solution.GetResource(x.Name, x.Kind));
        return !dependencies.Any(x => x is not null && hiddenUnsupportingDebugProvisioningKeys.Contains(x.Key));
    }

    private static bool IsVisible(this ResourceDefinition resource, ResourceMetadataVersion resourceMetadata) =>
        resourceMetadata.VisibleInDesigner &&
        resourceMetadata.Scope != ResourceScope.Tenant &&
        !resource.IsExcluded();
}
