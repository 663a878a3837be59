/*
 * Holds a single KPI figure, the total coverage, as a decimal.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class KPICoverageDto
{
    [JsonProperty("totalCoverage")]
    public decimal TotalCoverage { get; set; }
}
