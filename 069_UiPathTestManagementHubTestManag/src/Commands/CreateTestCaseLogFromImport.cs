/*
 * Extends the import log command with RunId, ProjectId and an ExecutionType that starts as Uac
 * when not set.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogFromImport : CreateOrUpdateTestCaseLogFromImport
{
    [JsonProperty]
    public int RunId { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public ExecutionType ExecutionType { get; set; } = ExecutionType.Uac;
}
