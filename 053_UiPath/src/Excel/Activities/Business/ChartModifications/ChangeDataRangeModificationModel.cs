/*
 * Holds one pending data-source change and replays it on a chart when asked. Apply reaches the
 * workbook through the chart's parent and calls the chart operation that matches the stored source
 * type.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ChangeDataRangeModificationModel : IChartModificationModel
{
    /// <summary>
    /// For Table this holds the table name, for Range the address; Sheet ignores it.
    /// </summary>
    private readonly string _sourceRange;
    private readonly string _sourceSheet;
    private readonly ChangeDataRangeSourceType _sourceType;

    /// <summary>
    /// Internal, so only this assembly builds these models.
    /// </summary>
    internal ChangeDataRangeModificationModel(string sourceRange, string sourceSheet, ChangeDataRangeSourceType sourceType)
    {
        _sourceRange = sourceRange;
        _sourceSheet = sourceSheet;
        _sourceType = sourceType;
    }

    public void Apply(IChartRef chart)
    {
        var workbook = chart.AsInternal().Parent.GetWorkbook();
        switch (_sourceType)
        {
            case ChangeDataRangeSourceType.Table:
                // Both the table name and its worksheet are passed so the table can be located.
                workbook.ChartOperations.SetChartSourceTable(chart.ParentSheet, chart.ChartName, _sourceRange, _sourceSheet);
                return;
            case ChangeDataRangeSourceType.Sheet:
                workbook.ChartOperations.SetChartSourceSheet(chart.ParentSheet, chart.ChartName, _sourceSheet);
                return;
            // Range and any other enum value both land here.
            default:
                workbook.ChartOperations.SetChartSourceRange(chart.ParentSheet, chart.ChartName, _sourceRange, _sourceSheet);
                return;
        }
    }
}
