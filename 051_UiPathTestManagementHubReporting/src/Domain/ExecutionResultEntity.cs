/*
 * Maps one row of the ExecutionResults table. Each row holds counts of passed, failed, no-result
 * and not-executed outcomes, with start, finish and reporting timestamps, scoped by tenant and
 * project.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Reporting.Domain;

[Table("ExecutionResults")]
public class ExecutionResultEntity : BaseGuidEntity, ITenantAware
{
    [Column("ProjectId")] public Guid ProjectId { get; set; }
    [Column("Passed")] public int Passed { get; set; }
    [Column("Failed")] public int Failed { get; set; }
    [Column("NoResult")] public int NoResult { get; set; }
    [Column("NotExecuted")] public int NotExecuted { get; set; }
    [Column("ExecutionStart")] public DateTime ExecutionStart { get; set; }
    [Column("ExecutionFinished")] public DateTime ExecutionFinished { get; set; }
    /// <summary>
    /// ReportingDate is stored apart from the start and finish times, so it can be set on its own.
    /// </summary>
    [Column("ReportingDate")] public DateTime ReportingDate { get; set; }
    [Column("TenantId")] public Guid TenantId { get; set; }
}
