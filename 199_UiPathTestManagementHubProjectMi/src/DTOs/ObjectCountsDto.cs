/*
 * Counts, for each kind of migrated object, how many items the manifest reports: test cases, sets,
 * steps, executions, logs, requirements, labels, attachments, defects, custom field values and two
 * kinds of test case assignment. Every count is an int that starts at zero, so any kind missing
 * from the JSON reads as zero rather than failing. Each JSON key is the camelCase form of its
 * property name.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class ObjectCountsDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("testCases")]
    public int TestCases { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("testSets")]
    public int TestSets { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("requirements")]
    public int Requirements { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("objectLabels")]
    public int ObjectLabels { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("attachments")]
    public int Attachments { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("testExecutions")]
    public int TestExecutions { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("testCaseLogs")]
    public int TestCaseLogs { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("testSteps")]
    public int TestSteps { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("testStepLogs")]
    public int TestStepLogs { get; set; } = 0;

    /// <summary>
    /// This count and the next one count links between test cases and test sets or requirements,
    /// not the objects themselves.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("testSetTestCaseAssignments")]
    public int TestSetTestCaseAssignments { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("requirementTestCaseAssignments")]
    public int RequirementTestCaseAssignments { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("defects")]
    public int Defects { get; set; } = 0;

    [IntroducedIn("1.0.0")]
    [JsonProperty("customFieldValues")]
    public int CustomFieldValues { get; set; } = 0;
}
