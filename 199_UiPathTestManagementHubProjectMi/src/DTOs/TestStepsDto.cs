/*
 * Wraps TestStepDto records under "testSteps"; ProjectImportSchema tags it with
 * "objects/teststeps" and two JSON file names, and the collection stays null when the key is
 * missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/teststeps", "teststeps-1.json,teststeps-2.json")]
public class TestStepsDto : BaseDto
{        
    [IntroducedIn]
    [JsonProperty("testSteps")]
    public IEnumerable<TestStepDto>? TestSteps { get; set; }
}
