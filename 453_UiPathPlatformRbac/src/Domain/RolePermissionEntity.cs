/*
 * Maps one row of the RolePermissions table in the rbac schema: a single permission name tied to a
 * role through RoleId, with an optional tenant id, so a role holding three permissions takes three
 * rows.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Platform.Rbac.Persistence.Migrations;

namespace UiPath.Platform.Rbac.Domain;

[Table(MigrationConfig.TABLE_ROLE_PERMISSIONS, Schema = MigrationConfig.SCHEMA)]
public class RolePermissionEntity : BaseEntity, IMaybeTenantAware
{
    [Column(MigrationConfig.TABLE_ROLE_PERMISSIONS_COLUMN_PERMISSION)]
    public string Permission { get; set; }

    [Column(MigrationConfig.TABLE_ROLE_PERMISSIONS_COLUMN_ROLE_ID)]
    public Guid RoleId { get; set; }

    [ForeignKey(nameof(RoleId))]
    public virtual RoleEntity Role { get; set; }

    [Column(MigrationConfig.COLUMN_TENANT_ID)]
    public Guid? TenantId { get; set; }
}
