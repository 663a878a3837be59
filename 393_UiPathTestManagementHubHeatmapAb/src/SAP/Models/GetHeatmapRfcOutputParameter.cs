/*
 * Heatmap RFC output. SapCo2 fills FinalHeatmap from FINAL_HEATMAP and skips the three
 * RfcEntityIgnoreProperty fields, which carry the range and period beside the rows. FinalHeatmap
 * starts empty, not null.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class GetHeatmapRfcOutputParameter : IRfcOutput
{
    [RfcEntityIgnoreProperty]
    public DateRangeType RangeType { get; set; }

    [RfcEntityIgnoreProperty]
    public string? StartPeriod { get; set; }

    [RfcEntityIgnoreProperty]
    public string? EndPeriod { get; set; }

    [RfcEntityProperty("FINAL_HEATMAP")]
    public GetHeatmapRfcOutputDirectory[] FinalHeatmap { get; set; } = Array.Empty<GetHeatmapRfcOutputDirectory>();
}
