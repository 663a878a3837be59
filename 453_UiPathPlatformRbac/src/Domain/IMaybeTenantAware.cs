namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Defines that the entity is bound to a tenant
/// </summary>
public interface IMaybeTenantAware
{
    /// <summary>
    /// Defines which tenant has created this role. Optional to allow us sharing roles between tenants.
    /// </summary>
    Guid? TenantId { get; set; }
}
