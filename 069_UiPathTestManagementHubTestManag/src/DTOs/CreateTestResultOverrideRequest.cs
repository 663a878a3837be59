/*
 * Overrides a test result, carrying a result value and the reason for the change.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateTestResultOverrideRequest
{
    [JsonProperty("currentResult")]
    public Result CurrentResult { get; set; }
    
    [JsonProperty("reason")]
    public string Reason { get; set; }
}
