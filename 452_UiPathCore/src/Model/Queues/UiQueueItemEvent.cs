/*
 * Maps QueueItemEvents, a history row recording one action on a queue item at TimeStamp. It stores
 * who acted, the processing status, the review status and an optional reviewer. Rows are scoped to
 * a tenant and an organization unit and carry creation audit fields only.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using UiPath.Core.Enums;
using UiPath.Core.Model.Users;
using System;
using Abp.Domain.Entities;
using Abp.Organizations;
using UiPath.Core.Model.Queues.Enums;

namespace UiPath.Core.Model.Queues
{
    [Table("QueueItemEvents")]
    public class UiQueueItemEvent : CreationAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public int TenantId { get; set; }
        public long OrganizationUnitId { get; set; }

        public long QueueItemId { get; set; }

        [ForeignKey(nameof(QueueItemId))]
        public UiQueueItem QueueItem { get; set; }

        public DateTime TimeStamp { get; set; }

        public QueueItemAction Action { get; set; }

        /// <summary>
        /// Required, unlike ReviewerUserId, which stays null when no reviewer is set.
        /// </summary>
        public long UserId { get; set; }

        [ForeignKey(nameof(UserId))]
        public UiUser User { get; set; }

        public ProcessingStatus Status { get; set; }

        public ReviewStatus ReviewStatus { get; set; }
        public long? ReviewerUserId { get; set; }

        [ForeignKey(nameof(ReviewerUserId))]
        public UiUser ReviewerUser { get; set; }
    }
}
