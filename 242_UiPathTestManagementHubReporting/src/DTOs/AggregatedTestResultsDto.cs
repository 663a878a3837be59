/*
 * Result totals for the time window from From to To. ToString returns the whole object serialized
 * as JSON with Json.NET.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class AggregatedTestResultsDto
{
    [JsonProperty]
    public DateTime From { get; set; }

    [JsonProperty]
    public DateTime To { get; set; }

    [JsonProperty]
    public TestResultsDto Results { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
