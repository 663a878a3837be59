/*
 * Wraps a batch of requirement-to-test-case links as the root object of the import files named
 * below.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// The schema attribute maps this type to the objects/requirementtestcaseassignments folder and
    /// two numbered files; the collection has no default, so it is null if the key is missing.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [ProjectImportSchema("objects/requirementtestcaseassignments",
        "requirementtestcaseassignments-1.json,requirementtestcaseassignments-2.json")]
    public class RequirementTestCaseAssignmentsDto : BaseDto
    {
        /// <summary>
        /// The requirement test case assignments.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("requirementTestCaseAssignments")]
        public IEnumerable<RequirementTestCaseAssignmentDto> RequirementTestCaseAssignments { get; set; }
    }
}
