/*
 * Applies a queued legend change by forwarding the stored flag to the workbook's chart operations.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ShowHideLegendModificationModel : IChartModificationModel
{
    private readonly bool _showLegend;

    public ShowHideLegendModificationModel(bool showLegend)
    {
        _showLegend = showLegend;
    }

    public void Apply(IChartRef chart)
    {
        // The workbook is found through the chart's parent.
        chart
            .AsInternal()
            .Parent.GetWorkbook()
            .ChartOperations.ShowLegend(chart.ParentSheet, chart.ChartName, _showLegend);
    }
}
