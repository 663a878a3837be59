/*
 * Maps one test case in JSON form. The keys TestCaseTitle and Steps fill Title and TestSteps, and
 * ReasonOfImportance keeps its own name.
 */
using System.Collections.Generic;

using JProps = Newtonsoft.Json.JsonPropertyAttribute;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;

public class AITestCaseDto
{
    [JProps("TestCaseTitle")]
    public string Title { get; set; }

    [JProps("ReasonOfImportance")]
    public string ReasonOfImportance { get; set; }

    [JProps("Steps")]
    public IEnumerable<AITestStepDto> TestSteps { get; set; }
}
