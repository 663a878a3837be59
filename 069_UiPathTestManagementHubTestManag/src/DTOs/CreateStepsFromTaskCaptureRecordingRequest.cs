/*
 * Names the test case that recording-based steps are created for.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateStepsFromTaskCaptureRecordingRequest
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }
}
