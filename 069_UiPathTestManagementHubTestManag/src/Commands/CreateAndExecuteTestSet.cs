/*
 * Command that builds a test set from the listed test cases and starts its execution in one step.
 * Every property has its JSON name fixed by an attribute, and the command carries the source, test
 * set id and name, and coverage and ordering options.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateAndExecuteTestSet : CommandBase
{
    [JsonProperty("executionId")]
    public Guid ExecutionId { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("testCases")]
    public IEnumerable<TestCaseExecutionInfoDto> TestCases { get; set; }

    [JsonProperty("source")]
    public Source Source { get; set; }

    [JsonProperty("testSetId")] public Guid TestSetId { get; set; }

    [JsonProperty("testSetName")] public string TestSetName { get; set; }

    /// <summary>
    /// Nullable, so an absent value stays null instead of becoming false.
    /// </summary>
    [JsonProperty("enableCoverage")] public bool? EnableCoverage { get; set; }

    /// <summary>
    /// Bound to the PascalCase JSON name EnforceExecutionOrder, and false unless set.
    /// </summary>
    [JsonProperty("EnforceExecutionOrder")]
    public bool EnforceExecutionOrder { get; set; } = false;
}
