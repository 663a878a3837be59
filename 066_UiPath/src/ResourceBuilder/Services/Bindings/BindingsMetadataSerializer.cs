/*
 * Reads bindings metadata JSON into a BindingsMetadata object holding a list of binding resources.
 * TryDeserialize checks the version, picks the per-version resource reader, builds each resource
 * through Create with a case-insensitive serializer, and finally links property resources to their
 * parents. A structural error anywhere fails the whole parse and is logged, while a bad value or
 * metadata block on one resource only leaves that part null.
 */
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System.Text.Json.Nodes;
using UiPath.ResourceBuilder.Models.Bindings;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Bindings.Metadata;

namespace UiPath.ResourceBuilder.Services.Bindings;

public class BindingsMetadataSerializer : IBindingsMetadataSerializer
{
    private ILogger<BindingsMetadataSerializer> _logger;

    // Internal serializer for deserialization (case-insensitive)
    private readonly IJsonSerializer _caseInsensitiveSerializer;

    public BindingsMetadataSerializer(
        ILogger<BindingsMetadataSerializer> logger,
        IJsonSerializerFactory jsonSerializerFactory)
    {
        _logger = logger;
        // Get case-insensitive serializer
        _caseInsensitiveSerializer = jsonSerializerFactory.Get("CaseInsensitive");
    }

    /// <inheritdoc/>
    public bool TryDeserialize(string input, out BindingsMetadata bindingsMetadata)
    {
        bindingsMetadata = null;

        // Null or empty input returns false without logging.
        if (string.IsNullOrEmpty(input))
        {
            return false;
        }

        try
        {
            var jsonNode = JsonNode.Parse(input);

            var obj = jsonNode.Root;
            // The version must be a JSON string with at least two parts, such as "2.0", because
            // Version.Parse rejects a bare "2"; a missing or non-string version throws into the
            // catch below.
            var versionString = obj["version"].GetValue<string>();

            var version = Version.Parse(versionString);

            // The out value is set here, so a failure in the loop leaves a partly filled object in
            // it; callers should go by the return value.
            bindingsMetadata = new BindingsMetadata(versionString);

            // Early fail check at the beginning allows us to avoid stream consuming logic in the following iterations
            Func<JsonNode, BindingsResource<BaseMetadata>> getBindingsResource = version.Major switch
            {
                2 => GetBindingsResourceV2,
                _ => throw new NotSupportedException("Unsupported bindings schema")
            };

            // A missing "resources" array throws, as does a resource without a "resource" field,
            // failing the whole input.
            foreach (var resourceNode in obj["resources"].AsArray())
            {
                var resource = getBindingsResource(resourceNode);
                bindingsMetadata.Resources.Add(resource);
            }

            // Linking runs only after every resource is read, so a child may come before its
            // parent in the array.
            LinkDependencies(bindingsMetadata.Resources);

            return true;
        }
        catch (Exception ex)
        {
            // Every exception, the unsupported-version one included, is logged as an error and
            // reported as false.
            _logger.LogError(ex, "Invalid bindings");
            return false;
        }
    }

    private static void LinkDependencies(List<BindingsResource<BaseMetadata>> resources)
    {
        foreach (var resource in resources)
        {
            var metadata = resource.Metadata;

            if (metadata is PropertyMetadata propertyMetadata && !string.IsNullOrEmpty(propertyMetadata.ParentResourceKey))
            {
                // The first resource whose "ResourceType.BindingKey" text equals ParentResourceKey
                // becomes the parent, or null when none matches.
                propertyMetadata.ParentResource = resources.Find(x => $"{x.ResourceType}.{x.BindingKey}" == propertyMetadata.ParentResourceKey);

                // Only event-trigger parents record the child; other parents are linked one way.
                if (propertyMetadata.ParentResource?.Metadata is EventTriggerMetadata triggerMetadata)
                {
                    triggerMetadata.ChildResources.Add(resource);
                }
            }
        }
    }

    private BindingsResource<BaseMetadata> GetBindingsResourceV2(JsonNode resourceNode)
    {
        var resourceTypeString = resourceNode["resource"].GetValue<string>();
        var type = GetResourceType(resourceTypeString);

        // Asset, Bucket and Process share SubtypedMetadata; Unknown and any other type fall back
        // to BaseMetadata.
        return type switch
        {
            BindingsResourceType.EventTrigger => Create<EventTriggerMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.TimeTrigger => Create<TimeTriggerMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.QueueTrigger => Create<QueueTriggerMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.Connection => Create<ConnectionMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.Entity => Create<EntityMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.Property => Create<PropertyMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.Asset => Create<SubtypedMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.Bucket => Create<SubtypedMetadata>(type, resourceNode, resourceTypeString),
            BindingsResourceType.Process => Create<SubtypedMetadata>(type, resourceNode, resourceTypeString),
            _ => Create<BaseMetadata>(type, resourceNode, resourceTypeString)
        };
    }

    private BindingsResource<BaseMetadata> Create<T>(BindingsResourceType resourceType, JsonNode resourceNode, string originalResourceType)
        where T : BaseMetadata
    {
        // Key and workflowRelativePath are optional and stay null when absent.
        var bindingKey = resourceNode["key"]?.GetValue<string>();
        var workflowRelativePath = resourceNode["workflowRelativePath"]?.GetValue<string>();

        Dictionary<string, BindingsResourceProperty> dynamicValues = null;
        // The value and metadata subtrees are re-serialized to text and read back with the
        // case-insensitive serializer; a failure only logs a warning and leaves that part null,
        // and the resource is still returned.
        var dynamicValuesString = resourceNode["value"]?.ToJsonString();
        if (!string.IsNullOrWhiteSpace(dynamicValuesString))
        {
            try
            {
                dynamicValues = _caseInsensitiveSerializer.Deserialize<Dictionary<string, BindingsResourceProperty>>(dynamicValuesString);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to deserialize dynamic values for binding {BindingKey}", bindingKey);
            }
        }

        T metadata = null;
        var metadataString = resourceNode["metadata"]?.ToJsonString();
        if (!string.IsNullOrWhiteSpace(metadataString))
        {
            try
            {
                metadata = _caseInsensitiveSerializer.Deserialize<T>(metadataString);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to deserialize metadata for binding {BindingKey}", bindingKey);
            }
        }

        return new BindingsResource<BaseMetadata>(resourceType, bindingKey, dynamicValues, metadata, originalResourceType, workflowRelativePath);
    }

    private static BindingsResourceType GetResourceType(string resourceType)
    {
        // Matching ignores case, so "queuetrigger" gives QueueTrigger, and text matching no name
        // gives Unknown; numeric text also parses, to that number.
        if(!Enum.TryParse(resourceType, ignoreCase: true, out BindingsResourceType result))
        {
            return BindingsResourceType.Unknown;
        }

        return result;
    }
}
