/*
 * Aggregate RFC output with day, week and month directory tables. Each is mapped by name and
 * starts as an empty array, so missing data reads as zero rows.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class HeatmapAggregatesRfcOutputParameter : IRfcOutput
{
    [RfcEntityProperty("DAY_DIRECTORY")]
    public HeatMapAggregateDirectory[] DayDirectory { get; set; } = Array.Empty<HeatMapAggregateDirectory>();
    
    [RfcEntityProperty("WEEK_DIRECTORY")]
    public HeatMapAggregateDirectory[] WeekDirectory { get; set; } = Array.Empty<HeatMapAggregateDirectory>();
    
    [RfcEntityProperty("MONTH_DIRECTORY")]
    public HeatMapAggregateDirectory[] MonthDirectory { get; set; } = Array.Empty<HeatMapAggregateDirectory>();

}
