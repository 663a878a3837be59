/*
 * Gives the target position for moving a test step.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class MoveTestStepToPositionRequest
{
    [JsonProperty("targetPosition")]
    public int TargetPosition { get; set; }
}
