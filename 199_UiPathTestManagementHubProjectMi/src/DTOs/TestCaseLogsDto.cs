/*
 * Wraps a list of TestCaseLogDto under the "testCaseLogs" key, tagged by ProjectImportSchema with
 * the "objects/testcaselogs" path and two comma-separated JSON file names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/testcaselogs", "testcaselogs-1.json,testcaselogs-2.json")]
public class TestCaseLogsDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("testCaseLogs")]
    public IEnumerable<TestCaseLogDto>? TestCaseLogs { get; set; }
}
