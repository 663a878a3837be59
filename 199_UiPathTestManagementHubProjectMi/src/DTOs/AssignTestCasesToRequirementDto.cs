/*
 * Carries one requirement's id together with the ids of the test cases linked to it, under the
 * JSON names requirementId and testCaseIds.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class AssignTestCasesToRequirementDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("requirementId")]
    public Guid RequirementId { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("testCaseIds")]
    public Guid[] TestCaseIds { get; set; }
}
