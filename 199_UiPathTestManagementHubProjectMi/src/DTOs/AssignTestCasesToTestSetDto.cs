/*
 * Pairs one test set's id with the ids of the test cases assigned to it.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class AssignTestCasesToTestSetDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("testSetId")]
    public Guid TestSetId { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("testCaseIds")]
    public Guid[] TestCaseIds { get; set; }
    
    /// <summary>
    /// Has no JsonProperty name, so it keeps its own name in JSON, and it starts as true unless
    /// set.
    /// </summary>
    public bool AllowExternalEntity { get; set; } = true;
}
