/*
 * Queue definition entity in the QueueDefinitions table, with audit and soft-delete fields from
 * FullAuditedEntity, scoped by tenant and organization unit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;

namespace UiPath.Core.Model.Queues
{
    [Table("QueueDefinitions")]
    public class UiQueueDefinition : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }

        /// <summary>
        /// Required and at most 50 characters; validation rejects a null or longer name.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [StringLength(250)]
        public string Description { get; set; }

        /// <summary>
        /// Validation accepts 0 through 50 inclusive, so 0 is a valid value.
        /// </summary>
        [Range(0, 50)]
        public int MaxNumberOfRetries { get; set; }

        public bool AcceptAutomaticallyRetry { get; set; }

        public bool ArchiveItems { get; set; }
    }
}
