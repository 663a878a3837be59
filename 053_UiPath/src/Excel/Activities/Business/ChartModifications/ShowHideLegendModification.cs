/*
 * Queues a change that shows or hides a chart's legend. It takes a single flag and does no
 * validation.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ShowHideLegendModification : BaseChartModification
{
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ShowHideLegendModification_Property_ShowLegend_Name))]
    [DefaultValue(true)]
    public bool ShowLegend { get; set; } = true;

    protected override void ValidateArguments(ActivityContext context)
    {
    }

    protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
    {
        descriptor.ChartModifications.Add(new ShowHideLegendModificationModel(ShowLegend));
    }
}
