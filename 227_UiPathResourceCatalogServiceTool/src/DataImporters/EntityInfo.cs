/*
 * Immutable record that pairs an entity's GUID key with its name.
 */
namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters;

public record EntityInfo(Guid Key, string Name);
