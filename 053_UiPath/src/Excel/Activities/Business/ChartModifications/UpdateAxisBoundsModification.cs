/*
 * Queues new minimum and maximum bounds for one chart axis. Each bound is optional, so a bound the
 * user leaves unset is kept apart from a real value of zero.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class UpdateAxisBoundsModification : BaseChartModification
{
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.UpdateAxisBounds_Axis))]
    [DefaultValue(AxisOrientation.Horizontal)]
    public AxisOrientation Axis { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.UpdateAxisBounds_MinBound))]
    public InArgument<double> MinBound { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.UpdateAxisBounds_MaxBound))]
    public InArgument<double> MaxBound { get; set; }

    protected override void ValidateArguments(ActivityContext context)
    {
    }

    protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
    {
        // An unbound argument becomes null rather than 0. For example, MinBound bound to 10 and
        // MaxBound unbound queue (10, null).
        var minBound = MinBound?.Expression is not null
            ? MinBound.Get(context)
            : (double?)null;
        var maxBound = MaxBound?.Expression is not null
            ? MaxBound.Get(context)
            : (double?)null;
        // The bounds are not compared with each other here.
        descriptor.ChartModifications.Add(new UpdateAxisBoundsModificationModel(minBound, maxBound, Axis));
    }
}
