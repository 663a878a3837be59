/*
 * Input for the heatmap RFC: the component, period type and period start, plus five weights, with
 * every value sent as a string.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class HeatmapRfcRequestParameters : IRfcInput
{
    [RfcEntityProperty("COMPONENT")]
    public string Component { get; set; } = string.Empty;
    
    /// <summary>
    /// PERIODTYPE and PERIODSTRT are plain text; this class fixes no format for them.
    /// </summary>
    [RfcEntityProperty("PERIODTYPE")]
    public string PeriodType { get; set; } = string.Empty;
    
    [RfcEntityProperty("PERIODSTRT")]
    public string PeriodStrt { get; set; } = string.Empty;
    
    /// <summary>
    /// Empty by default, so a weight left unset goes out as an empty string rather than 0.
    /// </summary>
    [RfcEntityProperty("USER")]
    public string User { get; set; } = string.Empty;
    
    [RfcEntityProperty("EXES")]
    public string Exes { get; set; } = string.Empty;
    
    [RfcEntityProperty("TIME")]
    public string Time { get; set; } = string.Empty;
    
    [RfcEntityProperty("COMP")]
    public string Comp { get; set; } = string.Empty;
    
    [RfcEntityProperty("INTENSE")]
    public string Intense { get; set; } = string.Empty;
    
}
