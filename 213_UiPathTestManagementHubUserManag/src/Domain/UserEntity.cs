/*
 * Maps one row of the Users table: identity-provider link, login and contact fields, activation
 * flags, tenant id, and an optional object type and admin flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Platform.Rbac.Enums;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.UserManagement.Domain;

[Table("Users")]
public class UserEntity : BaseGuidEntity, ITenantAware
{
    [Column("IdentityProviderId")]
    public Guid? IdentityProviderId { get; set; }

    [Column("UserName")]
    public string UserName { get; set; }

    [Column("Password")]
    public string Password { get; set; }

    [Column("Email")]
    public string Email { get; set; }

    /// <summary>
    /// A new entity starts inactive unless a mapping or caller sets IsActive.
    /// </summary>
    [Column("IsActive")]
    public bool IsActive { get; set; } = false;

    [Column("HasRequestedAccess")]
    public bool HasRequestedAccess { get; set; }

    [Column("Source")]
    public string Source { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("FirstName")]
    public string FirstName { get; set; }

    [Column("LastName")]
    public string LastName { get; set; }

    public IdentityObjectType? ObjectType { get; set; }

    /// <summary>
    /// Nullable, yet it starts as false, so a new entity holds false rather than null until it is
    /// set.
    /// </summary>
    [Column("IsAdmin")]
    public bool? IsAdmin { get; set; } = false;
}
