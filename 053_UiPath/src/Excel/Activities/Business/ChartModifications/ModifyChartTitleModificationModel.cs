/*
 * Applies a queued chart-title change by forwarding the text and visibility flag to the workbook's
 * chart operations in one call.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ModifyChartTitleModificationModel : IChartModificationModel
{
    private readonly string _title;
    private readonly bool _visible;

    public ModifyChartTitleModificationModel(string title, bool visible)
    {
        _title = title;
        _visible = visible;
    }

    public void Apply(IChartRef chart)
    {
        // The workbook is found through the chart's parent, not passed in.
        chart
            .AsInternal()
            .Parent.GetWorkbook()
            .ChartOperations.SetChartTitle(chart.ParentSheet, chart.ChartName, _title, _visible);
    }
}
