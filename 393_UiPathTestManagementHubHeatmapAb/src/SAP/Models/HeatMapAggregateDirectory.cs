/*
 * One row of an aggregate directory table returned by SAP, with all fields strings mapped by RFC
 * name.
 */
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class HeatMapAggregateDirectory
{
    [RfcEntityProperty("COMPONENT", Description = "Component")]
    public string Component { get; set; } = string.Empty;
    
    [RfcEntityProperty("COMPTYPE", Description = "Component Type")]
    public string CompType { get; set; } = string.Empty;
    
    [RfcEntityProperty("ASSIGNDSYS", Description = "Assigned Sys")]
    public string AssignedSys { get; set; } = string.Empty;
    
    /// <summary>
    /// PERIODSTRT is the same RFC name as the PeriodStrt input of HeatmapRfcRequestParameters, and
    /// COMPONENT likewise matches its Component input.
    /// </summary>
    [RfcEntityProperty("PERIODSTRT", Description = "Period Start")]
    public string PeriodStart { get; set; } = string.Empty;
    
    /// <summary>
    /// The first and last received values stay as SAP's text; nothing here parses them as dates.
    /// </summary>
    [RfcEntityProperty("FIRSTRECDY", Description = "First Received")]
    public string FirstRecDy { get; set; } = string.Empty;
    
    [RfcEntityProperty("LASTRECDY", Description = "Last Received")]
    public string LastRecDy { get; set; } = string.Empty;
}
