/*
 * Wraps an underlying solutions metadata reader and answers resource metadata queries over its
 * list. Before answering, process entries are adjusted so the packageName property is shown and
 * package is hidden. Every public query goes through GetAsync, which calls the underlying reader
 * on each call and applies that adjustment, so all results see the same adjusted view. Batch
 * lookups first map each requested identifier to an exact kind/type entry or to the kind's
 * typeless default, then join against every version. Kind and type comparisons are
 * case-insensitive throughout.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.Helpers.Extensions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions;
namespace UiPath.ResourceBuilder.Services.Metadata;

public class MetadataReader : IMetadataReader
{
    private readonly ISolutionsMetadataReader _solutionsMetadataReader;
    private readonly ILogger<MetadataReader> _logger;
    
    public MetadataReader(ISolutionsMetadataReader solutionsMetadataReader, ILogger<MetadataReader> logger)
    {
        _solutionsMetadataReader = solutionsMetadataReader;
        _logger = logger;
    }

    /// <summary>
    /// Keeps only the Spec array of each version found by GetResourcesMetadataAsync. Identifiers
    /// with no matching version are absent from the dictionary rather than mapped to an empty
    /// array.
    /// </summary>
    public async Task<Dictionary<ResourceIdentifier, ResourcePropertyMetadata[]>> GetMetadataPropertiesAsync(
        IEnumerable<ResourceIdentifier> resourceIdentifiers, CancellationToken cancellationToken = default)
    {
        // Get properties for all resources.
        return (await GetResourcesMetadataAsync(resourceIdentifiers, cancellationToken))
            .ToDictionary(x => x.Key, x => x.Value.Spec);
    }

    /// <summary>
    /// Flattens every entry into (entry, version) pairs and yields one identifier for each version
    /// not visible in the designer. The list is fetched once, but the returned sequence is
    /// evaluated lazily over it.
    /// </summary>
    public async Task<IEnumerable<ResourceIdentifier>> GetHiddenResourcesAsync(CancellationToken cancellationToken = default)
    {
        return (await GetAsync(cancellationToken))
            .SelectMany(metadata => metadata.Versions, (metadata, version) => new { metadata, version })
            .Where(a => !a.version.VisibleInDesigner)
            .Select(a => a.metadata.ToResourceIdentifier(a.version));
    }

    public async Task<Dictionary<ResourceIdentifier, ResourceMetadataVersion>> GetResourcesMetadataAsync(
                   IEnumerable<ResourceIdentifier> resourceIdentifiers, CancellationToken cancellationToken = default)
    {
        // Deduplicating first keeps repeated identifiers from producing duplicate keys in the two
        // ToDictionary calls below.
        resourceIdentifiers = resourceIdentifiers.Distinct();
        var allMetadata = await GetAsync(cancellationToken);

        // For example, a request for kind "asset" with type "stringasset" maps to itself if an
        // entry with that kind and type exists. Otherwise it maps to an identifier with kind
        // "asset", a null type and the same version, so the join can match the kind's typeless
        // default entry.
        var identifierMap = MapExplicitIdentifiers(resourceIdentifiers, allMetadata);

        // The outer key is built from each entry/version pair, and the inner key is the mapped
        // identifier. The result is keyed by the caller's original identifier, and inputs with no
        // match are dropped.
        return allMetadata
            .SelectMany(resource => resource.Versions, (resource, resourceVersion) => new { resource, resourceVersion })
            .Join(resourceIdentifiers,
                  a => a.resource.ToResourceIdentifier(a.resourceVersion),
                  resourceIdentifier => identifierMap[resourceIdentifier], // This maps the
                  (a, resourceIdentifier) => new
                  {
                      // original input identifier
                      resourceIdentifier,
                      resourceVersion = a.resourceVersion
                  })
            .ToDictionary(x => x.resourceIdentifier, x => x.resourceVersion);
    }
    /// <summary>
    /// Throws NotFoundException with code "5001" when no entry matches. Version selection within
    /// the matched entry is left to GetVersion.
    /// </summary>
    public async Task<ResourceMetadataVersion> GetVersionAsync(ResourceIdentifier identifier, CancellationToken cancellationToken = default)
    {
        var metadata = await GetOrDefaultAsync(identifier, cancellationToken);
        if (metadata == null)
        {
            _logger.LogError("Resource metadata not found for Kind: {kind}, Type: {type}", identifier.Kind, identifier.Type);
            throw new NotFoundException("5001", LocalizableMessage.Create("Metadata_MetadataKindTypeNotFound", identifier.Kind, identifier.Type ?? string.Empty).ToString());
        }
        return metadata.GetVersion(identifier.Version);
    }

    /// <summary>
    /// Uses the same matching rule as GetOrDefaultAsync: the kind must match, and the entry's type
    /// must be null or equal to the requested type. If a typeless entry and a typed entry of the
    /// same kind both match, SingleOrDefault throws InvalidOperationException instead of choosing
    /// one.
    /// </summary>
    public async Task<ResourceMetadata> GetResourceMetadataAsync(ResourceIdentifier identifier, CancellationToken cancellationToken = default)
    {
        var allMetadata = await GetAsync(cancellationToken);
        var resourceMetadata = allMetadata.SingleOrDefault(r => r.Kind.Equals(identifier.Kind, StringComparison.OrdinalIgnoreCase)
            && (r.Type == null || r.Type.Equals(identifier.Type, StringComparison.OrdinalIgnoreCase))
        );
        if (resourceMetadata == null)
        {
            _logger.LogError("Resource metadata not found for Kind: {kind}, Type: {type}", identifier.Kind, identifier.Type);
            throw new NotFoundException("5001", LocalizableMessage.Create("Metadata_MetadataKindTypeNotFound", identifier.Kind, identifier.Type ?? string.Empty).ToString());
        }
        return resourceMetadata;
    }

    /// <summary>
    /// The adjustment changes the flags on the objects returned by the underlying reader itself,
    /// rather than on copies made here.
    /// </summary>
    public async Task<List<ResourceMetadata>> GetAsync(CancellationToken cancellationToken = default)
    {
        var metadata = await _solutionsMetadataReader.GetAsync(cancellationToken);

        // Properly gate the package name hide/show behavior
        foreach (var process in metadata.Where(x => x.Kind.Equals(WellKnownKinds.Process.ToString(), StringComparison.OrdinalIgnoreCase)))
        {
            foreach (var version in process.Versions)
            {
                // Only versions that define packageName are changed. packageName is forced
                // visible, and package, if present, is forced hidden. Versions without packageName
                // keep their original flags.
                var spec = version.Spec.FirstOrDefault(x => x.Property.Equals("packageName", StringComparison.OrdinalIgnoreCase));
                if (spec != null)
                {
                    spec.Hidden = false;
                    var packageSpec = version.Spec.FirstOrDefault(x => x.Property.Equals("package", StringComparison.OrdinalIgnoreCase));
                    if (packageSpec != null)
                    {
                        packageSpec.Hidden = true;
                    }
                }
            }
        }

        return metadata;
    }

    /// <summary>
    /// Only entries of kind "bucket" and "asset" are reordered, and only among the slots they
    /// already occupy. All other kinds stay where they are.
    /// </summary>
    public async Task<IList<ResourceMetadata>> GetOrderedAsync(CancellationToken cancellationToken = default)
    {
        var metadata = await GetAsync(cancellationToken);

        // Apply custom ordering for specific kinds
        var bucketOrder = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["orchestratorbucket"] = 0,
            ["amazonbucket"] = 1,
            ["azurebucket"] = 2
        };
        ApplyCustomOrder(metadata, "bucket", bucketOrder);

        var assetOrder = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["stringasset"] = 0,
            ["integerasset"] = 1,
            ["booleanasset"] = 2,
            ["credentialasset"] = 3,
            ["secretasset"] = 4
        };
        ApplyCustomOrder(metadata, "asset", assetOrder);

        return metadata;
    }

    /// <summary>
    /// Prefers an entry whose kind and type both match. Otherwise it falls back to the kind's
    /// typeless entry, and returns null when neither exists. FirstOrDefault tolerates duplicate
    /// entries, unlike the SingleOrDefault lookups above.
    /// </summary>
    public async Task<string?> GetServiceNameAsync(string kind, string? type, CancellationToken cancellationToken)
    {
        var allMetadata = await GetAsync(cancellationToken);
        var cliMetadata = allMetadata.FirstOrDefault(r => string.Equals(r.Kind, kind, StringComparison.OrdinalIgnoreCase) && string.Equals(r.Type, type, StringComparison.OrdinalIgnoreCase))
            ?? allMetadata.FirstOrDefault(r => string.Equals(r.Kind, kind, StringComparison.OrdinalIgnoreCase) && r.Type == null);
        return cliMetadata?.GetVersionOrDefault(null)?.ToServiceName();
    }

    /// <summary>
    /// Because of the "== true" check, a typeless entry never counts as an explicit match. A
    /// request is kept as given only when a typed entry of the same kind has the same type; every
    /// other request is rewritten with a null type.
    /// </summary>
    private static Dictionary<ResourceIdentifier, ResourceIdentifier> MapExplicitIdentifiers(IEnumerable<ResourceIdentifier> resourceIdentifiers, IList<ResourceMetadata> allResources)
    {
        return resourceIdentifiers
            .Select(resourceIdentifier =>
                    {
                        var metadataResource =
                            allResources.Any(r => r.Kind.Equals(resourceIdentifier.Kind, StringComparison.OrdinalIgnoreCase)
                                            && r.Type?.Equals(resourceIdentifier.Type, StringComparison.OrdinalIgnoreCase) == true)
                            ? resourceIdentifier
                            : new ResourceIdentifier(resourceIdentifier.Kind, null, resourceIdentifier.Version); // Pick default type.
                        return new
                        {
                            ResourceIdentifier = resourceIdentifier,
                            MetadataIdentifier = metadataResource
                        };
                    })
            .ToDictionary(x => x.ResourceIdentifier, x => x.MetadataIdentifier);
    }

    /// <summary>
    /// Returns null when nothing matches. SingleOrDefault throws when more than one entry matches.
    /// </summary>
    private async Task<ResourceMetadata?> GetOrDefaultAsync(ResourceIdentifier identifier, CancellationToken cancellationToken = default)
    {
        var allMetadata = await GetAsync(cancellationToken);
        return allMetadata.SingleOrDefault(r => r.Kind.Equals(identifier.Kind, StringComparison.OrdinalIgnoreCase)
            && (r.Type == null || r.Type.Equals(identifier.Type, StringComparison.OrdinalIgnoreCase))
        );
    }

    /// <summary>
    /// Example: the list [asset/secretasset, bucket/x, asset/stringasset] has assets at slots 0 and
    /// 2. Sorting gives stringasset (0) before secretasset (4), so slot 0 receives stringasset and
    /// slot 2 receives secretasset, while slot 1 is untouched.
    /// </summary>
    private static void ApplyCustomOrder(IList<ResourceMetadata> list, string kind, Dictionary<string, int> customOrder)
    {
        // Find all indices and items matching the kind
        var matchingIndices = new List<(int index, ResourceMetadata item)>();
        for (int i = 0; i < list.Count; i++)
        {
            if (string.Equals(list[i].Kind, kind, StringComparison.OrdinalIgnoreCase))
            {
                matchingIndices.Add((i, list[i]));
            }
        }

        // Calculate the new order
        var newOrder = matchingIndices
            .Select(x => x.item)
            .OrderBy(item =>
            {
                // Types missing from the map, including a null type, get int.MaxValue and sort
                // last. OrderBy is stable, so such ties keep their original relative order.
                if (customOrder.TryGetValue(item.Type ?? "", out var val))
                {
                    return val;
                }
                // If not in custom order, put at the end
                return int.MaxValue;
            })
            .ToList();

        // Rebuild the list
        for (int i = 0; i < matchingIndices.Count; i++)
        {
            // Writing back only into the recorded slots is what keeps entries of other kinds at
            // their original positions.
            int index = matchingIndices[i].index;
            list[index] = newOrder[i];
        }
    }

    /// <summary>
    /// Wraps the identifier in a one-element batch. It returns an empty array, rather than
    /// throwing, when no version matched.
    /// </summary>
    public async Task<ResourcePropertyMetadata[]> GetMetadataPropertiesAsync(ResourceIdentifier resourceIdentifier, CancellationToken cancellationToken = default)
    {
        var result = await GetMetadataPropertiesAsync(new[] { resourceIdentifier }, cancellationToken);
        return result.TryGetValue(resourceIdentifier, out var metadataProperties)
            ? metadataProperties
            : [];
    }
}
