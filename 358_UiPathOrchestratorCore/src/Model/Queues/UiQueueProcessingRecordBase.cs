using System;
using Abp.Domain.Entities;
using Abp.Organizations;

namespace UiPath.Orchestrator.Core.Model.Queues;

/// <summary>
/// Base of the queue processing records (the live, staged and older ones): the statistics of one
/// queue for one time bucket, in the columns that the statistics job fills.
/// </summary>
public abstract class UiQueueProcessingRecordBase : Entity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
{
    public int TenantId { get; set; }

    public long OrganizationUnitId { get; set; }

    public long QueueDefinitionId { get; set; }

    public DateTime ProcessingTime { get; set; }

    public UnitType ReportType { get; set; }

    public int NumberOfApplicationExceptions { get; set; }

    public int NumberOfBusinessExceptions { get; set; }

    public int NumberOfSuccessfulTransactions { get; set; }

    public int NumberOfRetriedItems { get; set; }

    public decimal ApplicationExceptionsProcessingTime { get; set; }

    public decimal BusinessExceptionsProcessingTime { get; set; }

    public decimal SuccessfulTransactionsProcessingTime { get; set; }

    public int NumberOfRemainingItems { get; set; }

    public int NumberOfInProgressItems { get; set; }

    public int NumberOfAbandonedTransactions { get; set; }
}
