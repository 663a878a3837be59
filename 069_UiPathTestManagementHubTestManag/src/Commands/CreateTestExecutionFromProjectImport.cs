/*
 * Import execution command extended with an optional reporting date and a description.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
public class CreateTestExecutionFromProjectImport : CreateTestExecutionFromImport
{
    [JsonProperty]
    public DateTime? ReportingDate { get; set; }

    [JsonProperty]
    public string Description { get; set; }
}
