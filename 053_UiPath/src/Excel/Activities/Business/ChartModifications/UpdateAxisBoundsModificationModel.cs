/*
 * Applies queued axis bounds, turning the orientation into a horizontal/vertical flag. Null bounds
 * are forwarded as they are.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class UpdateAxisBoundsModificationModel : IChartModificationModel
{
    /// <summary>
    /// Null means this bound is not sent as a value.
    /// </summary>
    private readonly double? _minBound;
    private readonly double? _maxBound;
    private readonly AxisOrientation _axis;

    public UpdateAxisBoundsModificationModel(double? minBound, double? maxBound, AxisOrientation axis)
    {
        _minBound = minBound;
        _maxBound = maxBound;
        _axis = axis;
    }

    public void Apply(IChartRef chart)
    {
        // Every orientation other than Horizontal becomes false.
        var isHorizontal = _axis == AxisOrientation.Horizontal;
        chart
            .AsInternal()
            .Parent.GetWorkbook()
            .ChartOperations.SetAxisBounds(chart.ParentSheet, chart.ChartName, _minBound, _maxBound, isHorizontal);
    }
}
