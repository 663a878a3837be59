/*
 * Heatmap data source kinds; CSV is 0, so an unset DataSource means CSV.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

public enum DataSourceType
{
    CSV = 0,
    RFC = 1
}
