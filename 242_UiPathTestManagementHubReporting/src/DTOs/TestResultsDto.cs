/*
 * Four result counts for Json.NET. NoResult and NotExecuted get the explicit JSON names "noResult"
 * and "notExecuted", while Passed and Failed keep the serializer's default naming.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class TestResultsDto
{
    [JsonProperty]
    public int Passed { get; set; }

    [JsonProperty]
    public int Failed { get; set; }

    [JsonProperty("noResult")]
    public int NoResult { get; set; }

    [JsonProperty("notExecuted")]
    public int NotExecuted { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
