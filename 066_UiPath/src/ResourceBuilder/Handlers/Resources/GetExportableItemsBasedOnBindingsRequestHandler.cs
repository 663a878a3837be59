/*
 * Turns a bindings JSON document into exportable solution items by looking each binding up in the
 * Resource Catalog. HandleAsync deserializes the bindings before its try block, so a document that
 * cannot be deserialized surfaces as a ValidationException, while any later failure is logged and
 * answered with an empty result. Binding resources are resolved concurrently, at most ten at a
 * time: connection bindings go through GetConnectionExportableItem, which fetches by the
 * ConnectionId key, and every other kind through GetExportableItem, which searches by display name
 * and folder path. Bindings with no kind or no catalog match are left out.
 */
using System.Collections.Concurrent;

using Microsoft.Extensions.Logging;

using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Bindings;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services.Bindings;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;

using FluentValidation.Results;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class GetExportableItemsBasedOnBindingsRequestHandler : IRequestHandler<GetExportableItemsBasedOnBindingsRequest, ExportableSolutionItems>
{
    private readonly IBindingsMetadataSerializer _bindingsSerializer;
    private readonly IResourceCatalogClientProxy _resourceCatalogClientProxy;
    private readonly ILogger<GetExportableItemsBasedOnBindingsRequestHandler> _logger;

    public GetExportableItemsBasedOnBindingsRequestHandler(IBindingsMetadataSerializer bindingsSerializer,
                                                           IResourceCatalogClientProxy resourceCatalogClientProxy,
                                                           ILogger<GetExportableItemsBasedOnBindingsRequestHandler> logger)
    {
        _bindingsSerializer = bindingsSerializer;
        _resourceCatalogClientProxy = resourceCatalogClientProxy;
        _logger = logger;
    }

    public async Task<ExportableSolutionItems> HandleAsync(GetExportableItemsBasedOnBindingsRequest request, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Get exportable items based on bindings file");

        var bindings = GetBindingsMetadataAsync(request.BindingsJson);
        var exportabeItemsResult = new ExportableSolutionItems();

        try
        {
            var exportableItems = new ConcurrentBag<ExportableSolutionResourceItem>();
            // Caps concurrent catalog calls at ten; the finally block releases the slot even when
            // a lookup throws.
            using var semaphore = new SemaphoreSlim(10, 10);

            // Select is lazy, so the lambdas start only when Task.WhenAll enumerates tasks, and
            // the semaphore stays alive until all of them finish.
            var tasks = bindings.Resources.Select(async bindingResource =>
                {
                    // A cancellation here throws before the try, so no slot is released for this
                    // task, and the whole request ends in the catch below with an empty result.
                    await semaphore.WaitAsync(cancellationToken);
                    try
                    {
                        _logger.LogInformation("Get item for binding type {Type}", bindingResource.ResourceType);

                        // When the mapper yields no kind the binding is skipped and adds nothing.
                        var kind = SolutionToBindingMapper.ToResourceKind(bindingResource, false);
                        if (kind == null)
                        {
                            _logger.LogInformation("Cannot get item of type {Type} as kind is null.", bindingResource.ResourceType);
                            return;
                        }

                        // Connections are looked up by key rather than by name and folder.
                        if (kind == WellKnownKinds.Connection)
                        {
                            var connectionExportableItem = await GetConnectionExportableItem(bindingResource, cancellationToken);
                            if (connectionExportableItem != null)
                            {
                                exportableItems.Add(connectionExportableItem);
                            }
                        }
                        else
                        {
                            var exportableItem = await GetExportableItem(bindingResource, kind.Value, cancellationToken);
                            if (exportableItem != null)
                            {
                                exportableItems.Add(exportableItem);
                            }
                        }
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                });

            // Any task failure rethrows here, so one failing lookup discards every item gathered
            // so far.
            await Task.WhenAll(tasks);

            // ConcurrentBag keeps no order, so the items need not follow the order of the
            // bindings.
            foreach (var exportableItem in exportableItems)
            {
                exportabeItemsResult.ExportableItems.Add(exportableItem);
            }

            return exportabeItemsResult;
        }
        catch (Exception ex)
        {
            // Only the message is logged; the caller receives the same empty result as for
            // bindings that resolve to nothing.
            _logger.LogError("Failed to get exportable items based on bindings file: {ExceptionMessage}", ex.Message);
            return new ExportableSolutionItems();
        }
    }

    private async Task<ExportableSolutionResourceItem?> GetExportableItem(BindingsResource<BaseMetadata> bindingResource, WellKnownKinds kind, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Get exportable item for binding with key {BindingKey}", bindingResource.BindingKey);

        // When the binding has no folderPath dynamic value, null is passed as the folder to the
        // name search.
        var folderPath = bindingResource.DynamicValues.GetValueOrDefault("folderPath")?.DefaultValue;

        var resources = await _resourceCatalogClientProxy.SearchEntityByNameAsync(bindingResource.DisplayName, folderPath, kind.ToString(), cancellationToken);
        var resource = resources;
        if (resource == null)
        {
            _logger.LogInformation("No response from Resource Catalog Service reveived for item of type {Type}", bindingResource.ResourceType);
            return null;
        }

        // Only the entity's first folder is used; an entity with no folders leaves the folder
        // fields null.
        var resourceFolder = resource.Folders?.Count > 0 ? resource.Folders[0] : null;
        // Name and Value both carry the binding's display name, while Key comes from the catalog
        // entity.
        return new ExportableSolutionResourceItem
        {
            Key = resource.EntityKey.ToString() ?? string.Empty,
            Name = bindingResource.DisplayName,
            Kind = kind.ToString(),
            Type = ResourceSubtypeMapper.MapResourceToSolutionSubtype(resource.EntitySubType),
            ApiVersion = string.Empty,
            FullyQualifiedName = resourceFolder?.FullyQualifiedName,
            FolderKey = resourceFolder?.Key,
            Path = resourceFolder?.Path,
            Value = bindingResource.DisplayName
        };
    }

    private async Task<ExportableSolutionResourceItem?> GetConnectionExportableItem(BindingsResource<BaseMetadata> bindingResource, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Get connection exportable item for binding with key {BindingKey}", bindingResource.BindingKey);

        // A missing ConnectionId value gives null, which fails the Guid parse below.
        var connectionId = bindingResource.DynamicValues.GetValueOrDefault("ConnectionId")?.DefaultValue;
        _logger.LogInformation("Get exportable item for connectionId {ConnectionId}", connectionId);

        // Example: a value of "abc" or null fails TryParse and ends at the log below with null; a
        // well-formed GUID string is fetched as a one-key batch.
        if (Guid.TryParse(connectionId, out var connectionIdValue))
        {
            var resources = await _resourceCatalogClientProxy.GetEntitiesByKeysAsync([connectionIdValue], cancellationToken);

            // The entity is matched by key rather than taking whatever the batch returns first.
            var resource = resources.FirstOrDefault(x => x.EntityKey == connectionIdValue);
            if (resource == null)
            {
                _logger.LogInformation("No response from Resource Catalog Service received for connectionId {ConnectionId}", connectionId);
                return null;
            }

            var resourceFolder = resource.Folders?.Count > 0 ? resource.Folders[0] : null;
            // Key and Value keep the original connectionId text rather than the parsed Guid's
            // formatting, while Name comes from the catalog entity.
            return new ExportableSolutionResourceItem
            {
                Key = connectionId,
                Name = resource.Name ?? string.Empty,
                Kind = WellKnownKinds.Connection.ToString(),
                Type = ResourceSubtypeMapper.MapResourceToSolutionSubtype(resource.EntitySubType),
                ApiVersion = string.Empty,
                FullyQualifiedName = resourceFolder?.FullyQualifiedName,
                FolderKey = resourceFolder?.Key,
                Path = resourceFolder?.Path,
                Value = connectionId
            };
        }

        _logger.LogInformation("ConnectionId {ConnectionId} is not in correct format", connectionId);
        return null;
    }

    /// <summary>
    /// Throws a ValidationException carrying code 1006 on the Bindings field when the serializer
    /// rejects the JSON; otherwise returns the deserialized metadata.
    /// </summary>
    private BindingsMetadata GetBindingsMetadataAsync(string bindingsJson)
    {
        var result = _bindingsSerializer.TryDeserialize(bindingsJson, out var metadata);

        if (!result)
        {
            _logger.LogError("Failed to deserialize the bindings file.");
            var validationFailures = new List<ValidationFailure>
            {
                Validation.Failure("Bindings", "1006", LocalizableMessage.CreateString("FailedDeserializeBindingsFile"))
            };
            throw new ValidationException(validationFailures);
        }

        return metadata;
    }
}
