/*
 * Summary of a project, carrying only its Id.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class ProjectSummaryDto
{
    [JsonProperty]
    public Guid Id { get; set; }
}
