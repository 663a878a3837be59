/*
 * Wraps TestSetTestCaseAssignmentDto records under "testSetTestCaseAssignments";
 * ProjectImportSchema tags it with "objects/testsettestcaseassignments" and two JSON file names. A
 * missing key leaves the collection null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
[ProjectImportSchema("objects/testsettestcaseassignments", "testsettestcaseassignments-1.json,testsettestcaseassignments-2.json")]
public class TestSetTestCaseAssignmentsDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("testSetTestCaseAssignments")]
    public IEnumerable<TestSetTestCaseAssignmentDto>? TestSetTestCaseAssignments { get; set; }
}
