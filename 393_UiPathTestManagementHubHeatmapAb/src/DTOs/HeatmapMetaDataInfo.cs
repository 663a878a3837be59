/*
 * A range type with optional start and end periods, both strings that may be null.
 */
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;

public class HeatmapMetaDataInfo
{
    public DateRangeType RangeType { get; set; }
    public string? StartPeriod { get; set; }
    public string? EndPeriod { get; set; }

}
