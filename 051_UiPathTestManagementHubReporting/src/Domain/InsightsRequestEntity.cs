/*
 * Maps one row of InsightsRequests. Each row records a report request's type, options, status,
 * resulting file name and attachment, run times, creation and update audit fields, and the tenant
 * and project it belongs to.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Reporting.Domain;

[Table("InsightsRequests")]
public class InsightsRequestEntity : BaseGuidEntity, ITenantAware, IProjectAware, ICreationTracking, IModificationTracking
{
    /// <summary>
    /// New requests start in Created unless the caller sets another status.
    /// </summary>
    [Column("Status")] public Status Status { get; set; } = Status.Created;
    [Column("ReportType")] public InsightsReportType ReportType { get; set; }
    [Column("RequestOptions")] public InsightsRequestOptions RequestOptions { get; set; }
    [Column("FileName")] public string FileName { get; set; }
    /// <summary>
    /// AttachmentId and both execution times are nullable, so a request can be stored before any
    /// file or run timing exists.
    /// </summary>
    [Column("AttachmentId")] public Guid? AttachmentId { get; set; }
    [Column("ExecutionStarted")] public DateTime? ExecutionStarted { get; set; }
    [Column("ExecutionFinished")] public DateTime? ExecutionFinished { get; set; }
    [Column("Created")] public DateTime Created { get; set; }
    [Column("CreatedBy")] public Guid? CreatedBy { get; set; }
    [Column("Updated")] public DateTime Updated { get; set; }
    [Column("UpdatedBy")] public Guid? UpdatedBy { get; set; }
    [Column("ProjectId")] public Guid ProjectId { get; set; }
    [Column("TenantId")] public Guid TenantId { get; set; }
}
