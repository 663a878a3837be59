namespace UiPath.ResourceCatalogService.Core.Models.Tenant;

public enum TenantState
{
    Active = 0,
    Deleted = 1,
}
