using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.Domain
{
    /// <summary>
    /// Row that gives one user or group a role on one resource inside one tenant.
    /// </summary>
    [Table(RbacConstants.TABLE_RESOURCE_USER_ROLES, Schema = RbacConstants.DB_SCHEMA)]
    public class ResourceUserRoleEntity : BaseEntity, ITenantAware
    {
        /// <summary>
        /// Free text rather than an enum, so resource types are not limited to a fixed list.
        /// </summary>
        [Column("ResourceType")]
        public string ResourceType { get; set; }

        /// <summary>
        /// Resource GUID
        /// </summary>
        [Column("ResourceId")]
        public Guid ResourceId { get; set; }

        /// <summary>
        /// User GUID
        /// </summary>
        [Column("UserOrGroupId")]
        public Guid UserOrGroupId { get; set; }

        /// <summary>
        /// Role GUID
        /// </summary>
        [Column("RoleId")]
        public Guid RoleId { get; set; }

        /// <summary>
        /// Role Object data
        /// </summary>
        [ForeignKey("RoleId")]
        public virtual RoleEntity Role { get; set; }

        /// <summary>
        /// Type of user, e.g. group or user
        /// </summary>
        [Column("UserType")]
        public IdentityObjectType UserType { get; set; }


        /// <summary>
        /// Required here, unlike the nullable tenant on RoleEntity, so every assignment belongs to
        /// exactly one tenant.
        /// </summary>
        [Column("TenantId")]
        public Guid TenantId { get; set; }

    }
}
