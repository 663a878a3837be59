/*
 * Applies a queued data-label change by passing the stored flag to the workbook that owns the
 * chart.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ShowHideDataLabelsModificationModel : IChartModificationModel
{
    private readonly bool _showDataLabels;

    public ShowHideDataLabelsModificationModel(bool showDataLabels)
    {
        _showDataLabels = showDataLabels;
    }

    public void Apply(IChartRef chart)
    {
        // The workbook is found through the chart's parent.
        chart
            .AsInternal()
            .Parent.GetWorkbook()
            .ChartOperations.ShowDataLabels(chart.ParentSheet, chart.ChartName, _showDataLabels);
    }
}
