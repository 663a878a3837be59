/*
 * Queue item entity with priority, defer and due dates, processing and review state, retry lineage
 * and text payloads, linked to its queue definition, robot and processing exception. Two NotMapped
 * properties build display strings from data already loaded; they are not stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using UiPath.Core.Model.Queues.Enums;
using Abp.Timing;

namespace UiPath.Core.Model.Queues
{
    /// <summary>
    /// Tenant-scoped; it carries the organization unit of its queue definition, which its events
    /// take over.
    /// </summary>
    [Table("QueueItems")]
    public class UiQueueItem : AuditedEntity<long>, IMustHaveTenant
    {
        public Priority Priority { get; set; }

        /// <summary>
        /// Both dates are nullable, so an item may have neither.
        /// </summary>
        public DateTime? DeferDate { get; set; }

        public DateTime? DueDate { get; set; }

        public System.Guid Key { get; set; }

        public ProcessingStatus Status { get; set; }

        public ReviewStatus ReviewStatus { get; set; }

        public long OrganizationUnitId { get; set; }

        public long? ReviewerUserId { get; set; }

        /// <summary>
        /// Nullable, so an item need not be tied to a robot; Robot is virtual, so EF may lazy-load
        /// it.
        /// </summary>
        public long? RobotId { get; set; }
        [ForeignKey("RobotId")]
        public virtual UiRobot Robot { get; set; }

        public long QueueDefinitionId { get; set; }

        /// <summary>
        /// Not virtual, unlike Robot, so this navigation is filled only when the query includes it.
        /// </summary>
        [ForeignKey("QueueDefinitionId")]
        public UiQueueDefinition Metadata { get; set; }

        public long? ProcessingExceptionId { get; set; }

        [ForeignKey("ProcessingExceptionId")]
        public UiProcessingException ProcessingException { get; set; }

        [NotMapped]
        public string ExceptionType
        {
            get
            {
                // Both checks are needed: when only the id is set and the navigation was not
                // loaded, the result is empty instead of the type name.
                if (ProcessingExceptionId != null && ProcessingException != null)
                {
                    // Enum.GetName returns the member name, or null for a value that is not
                    // defined.
                    return Enum.GetName(typeof(ProcessingExceptionType), ProcessingException.Type);
                }

                return string.Empty;
            }
        }

        public DateTime? StartProcessing { get; set; }

        public DateTime? EndProcessing { get; set; }

        public int SecondsInPreviousAttempts { get; set; }

        [NotMapped]
        public string ProcessingDuration
        {
            get
            {
                // Example: StartProcessing 10:00:00.000 and EndProcessing 10:00:01.500 give
                // "1500"; an end earlier than the start gives a negative number; either date
                // missing gives an empty string.
                if (EndProcessing.HasValue && StartProcessing.HasValue)
                {
                    var duration = EndProcessing.Value - StartProcessing.Value;
                    // Invariant culture keeps a dot as the decimal separator for fractional
                    // milliseconds, whatever the server culture is.
                    return duration.TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
                }

                return string.Empty;
            }
        }

        public long? AncestorId { get; set; }

        public int RetryNumber { get; set; }

        public string SpecificData { get; set; }

        public string Progress { get; set; }

        public string Output { get; set; }

        public int TenantId { get; set; }
    }
}
