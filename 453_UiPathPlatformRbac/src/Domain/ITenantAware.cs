namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Defines that the entity is bound to a tenant
/// </summary>
public interface ITenantAware
{
    /// <summary>
    /// Defines which tenant did this mapping on the role.
    /// </summary>
    Guid TenantId { get; set; }
}
