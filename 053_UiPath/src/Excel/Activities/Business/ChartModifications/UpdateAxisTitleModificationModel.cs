/*
 * Applies a queued axis-title change. It maps the orientation to a horizontal flag and forwards
 * the visibility flag and the text together.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class UpdateAxisTitleModificationModel : IChartModificationModel
{
    private readonly bool _showTitle;
    private readonly string _title;
    private readonly AxisOrientation _axis;

    public UpdateAxisTitleModificationModel(bool showTitle, string title, AxisOrientation axis)
    {
        _showTitle = showTitle;
        _title = title;
        _axis = axis;
    }

    public void Apply(IChartRef chart)
    {
        // Any orientation other than Horizontal counts as vertical.
        var isHorizontal = _axis == AxisOrientation.Horizontal;
        chart
            .AsInternal()
            .Parent.GetWorkbook()
            .ChartOperations.SetAxisTitle(chart.ParentSheet, chart.ChartName, _showTitle, _title, isHorizontal);
    }
}
