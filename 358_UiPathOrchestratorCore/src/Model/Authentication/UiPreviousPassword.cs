/*
 * Entity for the PreviousPasswords table: one earlier password hash of a user, with the name of
 * the hasher that made it, its creation time and an optional tenant.
 */
using Abp.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    [Table("PreviousPasswords")]
    public class UiPreviousPassword : Entity<long>, IMayHaveTenant
    {
        public string PasswordHash { get; set; }

        public long UserId { get; set; }

        public DateTime? CreationTime { get; set; }

        public string Hasher { get; set; }

        public int? TenantId { get; set; }

        [ForeignKey("UserId")]
        public virtual UiUser User { get; set; }
    }
}
