/*
 * Wraps TestStepLogDto records under "testStepLogs"; ProjectImportSchema tags it with
 * "objects/teststeplogs" and two JSON file names, and the collection stays null when the key is
 * missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/teststeplogs", "teststeplogs-1.json,teststeplogs-2.json")]
public class TestStepLogsDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("testStepLogs")]
    public IEnumerable<TestStepLogDto>? TestStepLogs { get; set; }
}
