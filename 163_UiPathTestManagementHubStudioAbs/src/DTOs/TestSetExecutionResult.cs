/*
 * Passed and failed counts of a test set run; nothing here sets bounds on them.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestSetExecutionResult
{
    [JsonProperty("passed")]
    public int Passed { get; set; }

    [JsonProperty("failed")]
    public int Failed { get; set; }
}
