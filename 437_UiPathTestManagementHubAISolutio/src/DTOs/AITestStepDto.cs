/*
 * Maps one test step in JSON form. The keys ActionToPerform and ExpectedBehaviour match the
 * property names exactly.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using JProps = Newtonsoft.Json.JsonPropertyAttribute;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;

public class AITestStepDto
{
    [JProps("ActionToPerform")]
    public string ActionToPerform { get; set; }

    [JProps("ExpectedBehaviour")]
    public string ExpectedBehaviour { get; set; }
}
