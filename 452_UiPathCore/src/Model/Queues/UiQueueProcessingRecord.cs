/*
 * Aggregated statistics row for one queue definition at a ProcessingTime, grouped by a
 * ReportingUnit, holding counts and processing times for successful, business-exception and
 * application-exception transactions plus the number of retried items.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using UiPath.Core.Model.Queues.Enums;

namespace UiPath.Core.Model.Queues
{
    [Table("QueueProcessingRecords")]
    public class UiQueueProcessingRecord : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }

        public long QueueDefinitionId { get; set; }

        /// <summary>
        /// Navigation for QueueDefinitionId; not virtual, so it is filled only when the query
        /// includes it.
        /// </summary>
        [ForeignKey("QueueDefinitionId")]
        public UiQueueDefinition UiQueueMetadata { get; set; }
        
        public DateTime ProcessingTime { get; set; }

        public ReportingUnit ReportType { get; set; }

        public int NumberOfApplicationExceptions { get; set; }

        public int NumberOfBusinessExceptions { get; set; }

        public int NumberOfSuccessfulTransactions { get; set; }

        public int NumberOfRetriedItems { get; set; }

        public int ApplicationExceptionsProcessingTime { get; set; }

        public int BusinessExceptionsProcessingTime { get; set; }

        public int SuccessfulTransactionsProcessingTime { get; set; }

        /// <summary>
        /// Not stored, and nothing in this class computes it, so it stays 0 until other code sets
        /// it.
        /// </summary>
        [NotMapped]
        public int TotalNumberOfTransactions { get; set; }
    }
}
