/*
 * Wraps TestExecutionDto records under "testExecutions"; ProjectImportSchema tags it with
 * "objects/testexecutions" and two JSON file names, and the collection stays null when the key is
 * missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/testexecutions", "testexecutions-1.json,testexecutions-2.json")]
public class TestExecutionsDto : BaseDto
{
        [IntroducedIn]
        [JsonProperty("testExecutions")]
        public IEnumerable<TestExecutionDto>? TestExecutions { get; set; }
}
