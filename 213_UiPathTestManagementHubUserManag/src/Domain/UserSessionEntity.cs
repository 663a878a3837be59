/*
 * Maps one row of the UserSessions table, holding the id, access and refresh tokens issued for a
 * user's session along with creation and update times. The Guid key comes from BaseGuidEntity, and
 * TenantId ties each row to a tenant through ITenantAware.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.UserManagement.Domain
{
    [Table("UserSessions")]
    public class UserSessionEntity : BaseGuidEntity, ITenantAware
    {
        [Column("UserId")]
        public Guid UserId { get; set; }

        [Column("IdToken")]
        public string IdToken { get; set; }

        [Column("AccessToken")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Nullable, so a session row may have no recorded access-token expiry.
        /// </summary>
        [Column("AccessTokenValidTo")]
        public DateTime? AccessTokenValidTo { get; set; }

        [Column("RefreshToken")]
        public string RefreshToken { get; set; }

        [Column("Sid")]
        public string Sid { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }
    }
}
