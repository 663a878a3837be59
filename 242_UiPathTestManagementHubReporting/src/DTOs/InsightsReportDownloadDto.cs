/*
 * The Id, file bytes and file name that IInsightsService.DownloadInsightsReportAsync returns for a
 * report.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class InsightsReportDownloadDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public byte[] Contents { get; set; }

    [JsonProperty]
    public string FileName { get; set; }
}
