/*
 * Bundles the resources to import with overwrites keyed by string.
 */
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;

namespace UiPath.ResourceBuilder.Models;

public record ImportResourcesContext(List<EnhancedResourceDefinition> Resources, Dictionary<string, ResourceOverwrite> Overwrites);
