/*
 * Maps a tenant row in the Tenants table, with an optional account id, the tenant and account
 * names, and soft-delete fields.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("Tenants")]
    public class TenantEntity : UiPath.TestManagementHub.Common.Domain.BaseGuidEntity, UiPath.TestManagementHub.Common.Domain.ISoftDeletable
    {
        [Column("AccountId")]
        public Guid? AccountId { get; set; }

        /// <summary>
        /// The private setters mean code outside this class cannot assign TenantName or
        /// AccountName, while EF can still set them when it loads a row.
        /// </summary>
        [Column("TenantName")]
        public string TenantName { get; private set; }

        [Column("AccountName")]
        public string AccountName { get; private set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; }

        [Column("Deleted")]
        public DateTime? Deleted { get; set; }

        [Column("DeletedBy")]
        public Guid? DeletedBy { get; set; }
    }
}
