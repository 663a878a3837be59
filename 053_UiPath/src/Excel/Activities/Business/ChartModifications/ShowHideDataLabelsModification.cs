/*
 * Queues a change that turns a chart's data labels on or off. It takes a single flag and has no
 * argument checks.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ShowHideDataLabelsModification : BaseChartModification
{
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ShowHideDataLabelsModification_Property_ShowDataLabels_Name))]
    [DefaultValue(false)]
    public bool ShowDataLabels { get; set; }

    protected override void ValidateArguments(ActivityContext context)
    {
    }

    protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
    {
        descriptor.ChartModifications.Add(new ShowHideDataLabelsModificationModel(ShowDataLabels));
    }
}
