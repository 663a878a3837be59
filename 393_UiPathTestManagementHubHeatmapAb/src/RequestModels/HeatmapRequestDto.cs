/*
 * JSON heatmap query for a project. Fields absent from the JSON keep their enum defaults, so
 * TopTransactions becomes All, RangeType becomes DAY and DataSource becomes CSV.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

public class HeatmapRequestDto
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("dataSource")]
    public DataSourceType DataSource { get; set; }

    [JsonProperty("rangeType")]
    public DateRangeType RangeType { get; set; }

    [JsonProperty("topTransactions")]
    public TopTransactionType TopTransactions { get; set; }
}
