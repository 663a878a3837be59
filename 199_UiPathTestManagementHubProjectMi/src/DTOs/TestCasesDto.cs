/*
 * Wraps TestCaseDto records under the "testCases" key; ProjectImportSchema tags it with
 * "objects/testcases" and two JSON file names, and the collection stays null when the key is
 * missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/testcases", "testcases-1.json,testcases-2.json")]
public class TestCasesDto : BaseDto
{
        [IntroducedIn]
        [JsonProperty("testCases")]
        public IEnumerable<TestCaseDto>? TestCases { get; set; }
}
