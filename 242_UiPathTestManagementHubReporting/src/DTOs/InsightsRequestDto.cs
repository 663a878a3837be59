/*
 * Stored state of one insights report request. It holds the report type and status, the attachment
 * and file name of the produced report, start and finish times, created and updated audit fields,
 * and the owning project and tenant.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class InsightsRequestDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    /// <summary>
    /// StringEnumConverter writes the enum by name, for example TestResultsFailedTestsReport,
    /// rather than as the number 1. Status below is handled the same way.
    /// </summary>
    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public InsightsReportType ReportType { get; set; }

    [JsonProperty]
    public Guid? AttachmentId { get; set; }

    [JsonProperty]
    public string FileName { get; set; }

    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public Status Status { get; set; }

    [JsonProperty]
    public DateTime? ExecutionStarted { get; set; }

    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }

    [JsonProperty]
    public DateTime Created { get; set; }

    [JsonProperty]
    public Guid? CreatedBy { get; set; }

    [JsonProperty]
    public DateTime Updated { get; set; }

    [JsonProperty]
    public Guid? UpdatedBy { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public Guid TenantId { get; set; }
}
