using System.ComponentModel.DataAnnotations.Schema;
namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Role entity.
/// </summary>
[Table(RbacConstants.TABLE_ROLES, Schema = RbacConstants.DB_SCHEMA)]
public class RoleEntity : BaseEntity, IMaybeTenantAware
{
    /// <summary>
    /// Unique name of the role
    /// </summary>
    [Column("Name")]
    public string Name { get; set; }

    /// <summary>
    /// Description of the role
    /// </summary>
    [Column("Description")]
    public string Description { get; set; }

    /// <summary>
    /// TenantId of the tenant that created this role
    /// </summary>
    [Column("TenantId")]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// Resource type the role applies to
    /// </summary>
    [Column("ResourceType")]
    public string ResourceType { get; set; }
}
