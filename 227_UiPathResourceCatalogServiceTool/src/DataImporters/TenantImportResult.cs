/*
 * Pairs tenants accepted by key with the keys found duplicated.
 */
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters;

public record TenantImportResult(Dictionary<Guid, Tenant> ValidTenants, HashSet<Guid> DuplicatedTenants);
