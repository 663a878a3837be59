/*
 * Immutable tag description: account, optional tenant, normalized and display name and value,
 * type.
 */
using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters;

public record TagInfo(Guid AccountKey, Guid? TenantKey, string NormalizedName, string DisplayName, string NormalizedValue, string DisplayValue, TagType Type);
