/*
 * Maps a key/value setting to the Settings table, with creation and update stamps and a tenant id
 * that may be absent.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("Settings")]
    public class SettingEntity : BaseGuidEntity, IModificationTracking, ICreationTracking, IMayBeTenantAware
    {
        [Column("Key")]
        public string Key { get; set; }

        [Column("Value")]
        public string Value { get; set; }

        /// <summary>
        /// Nullable, unlike the TenantId of the tenant-aware entities in this folder, so a setting
        /// row can exist with no tenant.
        /// </summary>
        [Column("TenantId")]
        public Guid? TenantId { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        [Column("CreatedBy")]
        public Guid? CreatedBy { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("UpdatedBy")]
        public Guid? UpdatedBy { get; set; }
    }
}
