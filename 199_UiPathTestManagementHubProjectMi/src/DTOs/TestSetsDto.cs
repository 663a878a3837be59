/*
 * Wraps TestSetDto records under "testSets", tagged by ProjectImportSchema with "objects/testsets"
 * and two JSON file names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/testsets", "testsets-1.json,testsets-2.json")]
public class TestSetsDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("testSets")]
    public IEnumerable<TestSetDto>? TestSets { get; set; }
}
