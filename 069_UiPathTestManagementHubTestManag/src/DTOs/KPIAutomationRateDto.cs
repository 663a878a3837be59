/*
 * Holds two KPI figures as decimals: the automation rate and the manual-only rate.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class KPIAutomationRateDto
{
    [JsonProperty("automationRate")]
    public decimal AutomationRate { get; set; }
    
    [JsonProperty("onlyManualRate")]
    public decimal OnlyManualRate { get; set; }
}
