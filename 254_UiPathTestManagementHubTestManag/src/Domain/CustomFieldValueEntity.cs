/*
 * Maps one named custom field value, stored as a string, to CustomFieldValues. The value is
 * attached to an object by ObjectId plus ObjectType, not by a foreign key, so one table can serve
 * several entity kinds. It carries creation and update times, nullable user ids and the tenant.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("CustomFieldValues")]
    public class CustomFieldValueEntity : BaseGuidEntity, IModificationTracking, ICreationTracking, ITenantAware
    {
        [Column("Name")]
        public string Name { get; set; }

        [Column("Value")]
        public string Value { get; set; }

        /// <summary>
        /// ObjectId has no navigation and only identifies an object when read together with
        /// ObjectType.
        /// </summary>
        [Column("ObjectId")]
        public Guid ObjectId { get; set; }

        [Column("ObjectType")]
        public ObjectType ObjectType { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("CreatedBy")]
        public Guid? CreatedBy { get; set; }

        [Column("UpdatedBy")]
        public Guid? UpdatedBy { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }
    }
}
