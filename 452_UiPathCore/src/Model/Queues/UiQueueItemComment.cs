/*
 * Maps QueueItemComments: a text comment of up to 512 characters on one queue item. Each comment
 * is scoped to a tenant and an organization unit, with full ABP audit fields including soft
 * deletion.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Model.Queues
{
    [Table("QueueItemComments")]
    public class UiQueueItemComment : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public int TenantId { get; set; }
        public long OrganizationUnitId { get; set; }

        public long QueueItemId { get; set; }

        [ForeignKey(nameof(QueueItemId))]
        public UiQueueItem QueueItem { get; set; }

        [MaxLength(512)]
        public string Text { get; set; }

        /// <summary>
        /// Navigation for the inherited CreatorUserId, so the comment's author can be loaded along
        /// with it.
        /// </summary>
        [ForeignKey(nameof(CreatorUserId))]
        public UiUser CreatorUser { get; set; }
    }
} 
