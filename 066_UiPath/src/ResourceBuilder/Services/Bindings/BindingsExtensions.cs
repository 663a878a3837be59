using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Bindings.Metadata;

namespace UiPath.ResourceBuilder.Services.Bindings;

public static class BindingsExtensions
{
    /// <summary>
    /// Binding types absent here report no override support.
    /// </summary>
    private static readonly List<BindingsResourceType> _supportedTypesForOverrides =
    [
        BindingsResourceType.Queue,
        BindingsResourceType.Asset,
        BindingsResourceType.Bucket,
        BindingsResourceType.TaskCatalog,
        BindingsResourceType.BusinessRule,
        BindingsResourceType.Process,
        BindingsResourceType.Connection,
        BindingsResourceType.Index,
        BindingsResourceType.App,
        BindingsResourceType.MCPServer,
        BindingsResourceType.EventTrigger,
        BindingsResourceType.QueueTrigger,
        BindingsResourceType.TimeTrigger,
        BindingsResourceType.Entity,
        BindingsResourceType.MemorySpace
    ];
    
    /// <summary>
    /// Trigger bindings resolve to the resource they listen on: an event trigger to a connection, a
    /// queue trigger to a queue.
    /// </summary>
    private static readonly Dictionary<BindingsResourceType, string> _customBindingToResourceKindMappings = new()
    {
        [BindingsResourceType.EventTrigger] = WellKnownKinds.Connection.ToString(),
        [BindingsResourceType.QueueTrigger] = WellKnownKinds.Queue.ToString()
    };

    public static bool ItSupportsOverrides(this BindingsResourceType bindingType)
    {
        return _supportedTypesForOverrides.Contains(bindingType);
    }
    
    public static ResourceDefinition? GetReferencedSolutionResource(this SolutionDefinition solutionResources, BindingsResource<BaseMetadata> bindingsResource)
    {
        // 1. check if there is a mapping from the binding type to the external connection resource kind
        _customBindingToResourceKindMappings.TryGetValue(bindingsResource.ResourceType, out var resourceKind);
        // 2. if there is no mapping, use the binding type enum as the resource kind 
        resourceKind ??= bindingsResource.ResourceType.ToString();

        // 3. handle entity scope identification
        if (string.Equals(resourceKind, WellKnownKinds.Entity.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            // Check the Scope from binding metadata (for entities) - scope is stored in the binding
            var entityMetadata = bindingsResource.Metadata as EntityMetadata;
            // A missing or non-"folder" scope, including non-entity metadata, is treated as tenant
            // scope.
            var isFolderScope = entityMetadata?.Scope != null && entityMetadata.Scope.Equals("folder", StringComparison.OrdinalIgnoreCase);
            
            // The same entity name can exist at tenant and folder scope, so folder presence
            // separates the two.
            return solutionResources.Resources.FirstOrDefault(x =>
                string.Equals(x.Kind, resourceKind, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.Name, bindingsResource.ResourceName, StringComparison.OrdinalIgnoreCase)
                // Ensure we match the correct scope by checking if the resource has folders (folder-scoped) or not (tenant-scoped)
                && x.Folders.Any() == isFolderScope);
        }

        // Unnamed bindings are matched by binding key instead of name.
        if (!bindingsResource.HasName)
        {
            return solutionResources.Resources.FirstOrDefault(x =>
                string.Equals(x.Kind, resourceKind, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.Key, bindingsResource.BindingKey, StringComparison.OrdinalIgnoreCase));
        }

        // 4. Handle standard lookup based on kind and name
        return solutionResources.Resources.FirstOrDefault(x =>
            string.Equals(x.Kind, resourceKind, StringComparison.OrdinalIgnoreCase)
            && string.Equals(x.Name, bindingsResource.ResourceName, StringComparison.OrdinalIgnoreCase));
    }
}
